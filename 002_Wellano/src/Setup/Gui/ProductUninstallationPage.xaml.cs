/*
 * Runs the product uninstallation as soon as the page is entered and reports progress into the
 * page's status, stage, list and progress bar controls. On leaving, it marks setup as complete,
 * calls the self-destruct step and ends the process.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Wellano.Setup.Gui
{
    /// <summary>
    /// Interaction logic for ProductUninstallationPage.xaml
    /// </summary>
    internal partial class ProductUninstallationPage : InstallationPage
    {
        #region Fields

        #endregion

        #region Properties

        /// <summary>
        /// Neither cancel nor revert is offered while the uninstallation runs.
        /// </summary>
        public override bool CanCancel => false;

        public override bool CanRevert => false;

        #endregion

        #region Constructor

        public ProductUninstallationPage() => InitializeComponent();

        #endregion

        #region Methods

        private ProgressReporter CreateProgressReporter() => new ProgressReporterGui(StatusTextBlock, StageTextBlock, StatusListBox, ProgressBar, Application.Current.MainWindow);

        #endregion

        #region Overrides

        public override async Task EnterAsync() => await InstallationInfo.CreateInstaller(SetupState, CreateProgressReporter()).UninstallAsync();

        public override Task<bool> ExitAsync()
        {
            SetupGuiManager.IsCompleted = true;
            ProcessRunner.SelfDestruct();
            // Environment.Exit ends the process, so no caller ever sees the false result.
            Environment.Exit(0);

            return Task.FromResult(false);
        }

        #endregion
    }
}
