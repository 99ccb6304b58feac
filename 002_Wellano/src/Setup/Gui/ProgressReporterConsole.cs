using System;

namespace Wellano.Setup.Gui
{
    /// <summary>
    /// Writes each line to stderr behind a 25-character timestamp prefix, which a parent setup
    /// running this one as a sub setup strips again.
    /// </summary>
    internal sealed class ProgressReporterConsole : ProgressReporter
    {
        private static void WriteLine(string message)
        {
            Console.Error.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}  {message}");
        }

        public override void Start() => WriteLine("Setup started");

        public override void SetStage(string stage, bool determinate = false) => WriteLine(stage);

        public override void Report(string message) => WriteLine(message);

        public override void Report(string message, double fraction) => WriteLine($"{message} ({fraction:P0})");

        public override void ShowError(string message) => WriteLine("ERROR: " + message);

        /// <summary>
        /// The console has no pop-ups; every caller shows the same error with ShowError as well.
        /// </summary>
        public override void ShowErrorInPopUp(string message)
        {
        }

        public override void ShowErrorOnlyInConsole(string message) => WriteLine("ERROR: " + message);

        public override void Prompt(string message) => WriteLine(message);

        public override void Complete(bool success) => WriteLine(success ? "Setup completed successfully" : "Setup failed");
    }
}
