/*
 * Runs the setup wizard window and passes its button, load and close events to a SetupGuiManager
 * built in the constructor, which is given the window's navigation panel and navigation control.
 * Advancing, going back and the first load run asynchronously. A user cancel or forced cancel
 * during advance or load closes the window, and any other failure is shown in a stack trace
 * dialog. The manager can refuse a close, and only an accepted close stops its running
 * sub-processes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Wellano.Setup.Error;
using Wellano.Setup.Page;

namespace Wellano.Setup.Gui
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    partial class MainWindow
    {
        private readonly SetupGuiManager guiManager;

        internal MainWindow(IInstallationInfo installationInfo, SetupState state, int pageIndex, bool isUninstall)
        {
            // InitializeComponent must run first so NavigationPanel and NavigationUserControl
            // exist before they are handed to the manager.
            InitializeComponent();
            this.guiManager = new SetupGuiManager(this, installationInfo, state, pageIndex, isUninstall,
                this.NavigationPanel, this.NavigationUserControl);
            this.Title = ProductConstants.Name + " Setup";
        }

        /// <summary>
        /// As an async void event handler nothing awaits this, so every exception must be caught
        /// here or it escapes to the dispatcher.
        /// </summary>
        private async void AdvanceButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await this.guiManager.PushAsync();
            }
            catch (Error.SetupCancelledByUserException)
            {
                this.Close();
            }
            catch (Error.ForceSetupToCancelException)
            {
                this.Close();
            }
            catch (Exception ex)
            {
                StackTraceDialog dialog = new StackTraceDialog(this, "Installation failed: " + ex.Message, ex);
                dialog.ShowDialog();
            }
        }

        private void MainWindow_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Setting Cancel keeps the window open, so sub-processes are stopped only when the
            // manager agrees to close.
            if (!this.guiManager.ShouldClose())
            {
                e.Cancel = true;
                return; 
            }

            this.guiManager.StopRunningSubProcesses();
        }

        private async void BackButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike advance and load, there are no cancel-specific catches here, so even
                // cancellation exceptions end in the dialog.
                await this.guiManager.PopAsync();
            }
            catch (Exception ex)
            {
                StackTraceDialog dialog = new StackTraceDialog(this, "Installation failed: " + ex.Message, ex);
                dialog.ShowDialog();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private async void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The manager's first page setup waits until the window has loaded and uses the
                // same cancel and error handling as advancing.
                await this.guiManager.InitializeAsync();
            }
            catch (Error.SetupCancelledByUserException)
            {
                this.Close();
            }
            catch (Error.ForceSetupToCancelException)
            {
                this.Close();
            }
            catch (Exception ex)
            {
                StackTraceDialog dialog = new StackTraceDialog(this, "Installation failed: " + ex.Message, ex);
                dialog.ShowDialog();
            }
        }
    }
}
