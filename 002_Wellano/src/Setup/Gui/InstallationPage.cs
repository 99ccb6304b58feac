using System.Threading.Tasks;
using System.Windows.Controls;
using Wellano.Setup.Page;

namespace Wellano.Setup.Gui
{
    /// <summary>
    /// Base of the wizard pages. The <see cref="SetupGuiManager"/> initializes a page each time
    /// it is shown, enters it once it is visible and exits it when the user advances.
    /// </summary>
    public class InstallationPage : UserControl
    {
        internal IInstallationInfo InstallationInfo { get; private set; }

        internal SetupState SetupState { get; private set; }

        internal SetupGuiManager SetupGuiManager { get; private set; }

        public virtual bool CanGoOn => true;

        public virtual bool CanCancel => true;

        public virtual bool CanRevert => true;

        internal Task InitializeAsync(IInstallationInfo installationInfo, SetupState setupState, SetupGuiManager setupGuiManager)
        {
            InstallationInfo = installationInfo;
            SetupState = setupState;
            SetupGuiManager = setupGuiManager;

            return InitializeInternalAsync();
        }

        protected virtual Task InitializeInternalAsync() => Task.CompletedTask;

        public virtual Task EnterAsync() => Task.CompletedTask;

        /// <summary>
        /// Returns false to stay on the page.
        /// </summary>
        public virtual Task<bool> ExitAsync() => Task.FromResult(true);
    }
}
