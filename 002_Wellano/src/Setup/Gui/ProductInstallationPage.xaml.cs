/*
 * Runs the installation as soon as the page is entered and reports progress through the page's
 * text blocks, list box and progress bar. On success it calls SetupGuiManager.PushAsync. The page
 * cannot be cancelled or reverted.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;

namespace Wellano.Setup.Gui
{
    partial class ProductInstallationPage : IComponentConnector
    {
        public override bool CanCancel { get; } = false;

        public override bool CanRevert { get; } = false;

        public ProductInstallationPage()
        {
            InitializeComponent();
        }
        private ProgressReporter CreateProgressReporter()
            => new ProgressReporterGui(StatusTextBlock, StageTextBlock, StatusListBox, ProgressBar, Application.Current.MainWindow);

        public override async Task EnterAsync()
        {
            var progressReporter = CreateProgressReporter();
            try
            {
                var installer = InstallationInfo.CreateInstaller(SetupState, progressReporter);
                await installer.InstallAsync();
                await SetupGuiManager.PushAsync();
            }
            catch(Exception)
            {
                // Any failure, from the installer or from the push, marks the GUI as faulted
                // before the exception is rethrown to the caller.
                SetupGuiManager.IsFaulted = true;

                throw;
            }
        }
    }
}
