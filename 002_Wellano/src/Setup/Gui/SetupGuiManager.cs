using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Wellano.Json;
using Wellano.Setup.Gui;
using Wellano.Setup.Gui.Dialogs;

namespace Wellano.Setup.Page
{
    /// <summary>
    /// Leads the user through the wizard pages of the product and keeps the navigation buttons
    /// in line with the shown page.
    /// </summary>
    internal sealed class SetupGuiManager
    {
        private readonly Window window;
        private readonly IInstallationInfo installationInfo;
        private readonly SetupState state;
        private readonly bool isUninstall;
        private readonly ContentControl navigationPanel;
        private readonly NavigationUserControl navigation;
        private IList<PageContainer> pages;
        private int pageIndex;
        private bool continuationRequiresElevation;

        public SetupGuiManager(Window window, IInstallationInfo installationInfo, SetupState state, int pageIndex, bool isUninstall,
            ContentControl navigationPanel, NavigationUserControl navigation)
        {
            this.window = window;
            this.installationInfo = installationInfo;
            this.state = state;
            this.pageIndex = pageIndex;
            this.isUninstall = isUninstall;
            this.navigationPanel = navigationPanel;
            this.navigation = navigation;
        }

        /// <summary>
        /// Set once the setup has finished; the window then closes without asking.
        /// </summary>
        public bool IsCompleted { get; set; }

        public bool IsFaulted { get; set; }

        /// <summary>
        /// Whether going on from a page that elevates if required restarts the setup elevated.
        /// </summary>
        public bool ContinuationRequiresElevation
        {
            get => continuationRequiresElevation;
            set
            {
                continuationRequiresElevation = value;
                UpdateNavigation();
            }
        }

        private PageContainer Current => pages[pageIndex];

        public async Task InitializeAsync()
        {
            pages = installationInfo.CreatePages(isUninstall);
            continuationRequiresElevation = state.DetermineElevationRequired();
            await ShowPageAsync(pageIndex);
        }

        public async Task PushAsync()
        {
            if (!await Current.InstallationPage.ExitAsync())
            {
                return;
            }

            // The elevated copy goes on with the next page and the state gathered so far.
            if (Current.ContinuationShouldElevateIfRequired && ContinuationRequiresElevation)
            {
                ProcessRunner.ElevateSelf(JsonWriter.ToJson(state), pageIndex + 1, isUninstall);
                IsCompleted = true;
                window.Close();
                return;
            }

            if (pageIndex + 1 < pages.Count)
            {
                await ShowPageAsync(pageIndex + 1);
            }
        }

        public async Task PopAsync()
        {
            if (pageIndex > 0)
            {
                await ShowPageAsync(pageIndex - 1);
            }
        }

        /// <summary>
        /// A running page that cannot be cancelled keeps the window open; otherwise the user is
        /// asked unless the setup is over.
        /// </summary>
        public bool ShouldClose()
        {
            if (IsCompleted || IsFaulted || pages == null)
            {
                return true;
            }

            if (!Current.InstallationPage.CanCancel)
            {
                return false;
            }

            var dialog = new ConfirmOrAbortWindow("Do you really want to cancel the setup?", "Cancel setup", "No", "Yes") { Owner = window };
            dialog.ShowDialog();

            return dialog.SelectedButtonIndex == 1;
        }

        public void StopRunningSubProcesses()
        {
            foreach (var process in state.RunningSubProcesses.ToList())
            {
                ProcessRunner.KillProcess(process);
            }
        }

        private async Task ShowPageAsync(int index)
        {
            pageIndex = index;
            var page = Current.InstallationPage;
            await page.InitializeAsync(installationInfo, state, this);
            navigationPanel.Content = page;
            UpdateNavigation();

            // A page that works on entering, such as the installation, cannot be left meanwhile.
            navigation.IsEnabled = false;
            try
            {
                await page.EnterAsync();
            }
            finally
            {
                navigation.IsEnabled = true;
            }

            UpdateNavigation();
        }

        private void UpdateNavigation()
        {
            if (pages == null)
            {
                return;
            }

            var page = Current.InstallationPage;
            navigation.BackButton.IsEnabled = pageIndex > 0 && page.CanRevert;
            navigation.CancelButton.IsEnabled = page.CanCancel;
            navigation.AdvanceButton.IsEnabled = page.CanGoOn;
            navigation.AdvanceButton.Text = Current.AdvancedButtonText;
            navigation.AdvanceButton.ShowIcon = Current.ContinuationShouldElevateIfRequired && continuationRequiresElevation;
        }
    }
}
