namespace Wellano.Setup.Gui
{
    /// <summary>
    /// Receives the progress of an installation or uninstallation and shows it to the user.
    /// </summary>
    internal abstract class ProgressReporter
    {
        public abstract void Start();

        /// <summary>
        /// Starts a new stage; a determinate stage is followed by reports with a fraction.
        /// </summary>
        public abstract void SetStage(string stage, bool determinate = false);

        public abstract void Report(string message);

        public abstract void Report(string message, double fraction);

        public abstract void ShowError(string message);

        public abstract void ShowErrorInPopUp(string message);

        public abstract void ShowErrorOnlyInConsole(string message);

        public abstract void Prompt(string message);

        public abstract void Complete(bool success);
    }
}
