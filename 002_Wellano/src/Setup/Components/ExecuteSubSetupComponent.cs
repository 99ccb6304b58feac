using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Wellano.Setup.Gui;

namespace Wellano.Setup.Components
{
    /// <summary>
    /// Runs another setup executable hidden and unattended, passing its stderr lines on as
    /// progress.
    /// </summary>
    internal sealed class ExecuteSubSetupComponent : ProductComponent
    {
        private readonly string setupFileLocation;
        private readonly bool fileLocationIsRelativeToInstallationRootFolder;

        public ExecuteSubSetupComponent(string name, string setupFileLocation, bool defaultSelection, bool isOptional, bool fileLocationIsRelativeToInstallationRootFolder = true) : base(name, defaultSelection, isOptional)
        {
            this.setupFileLocation = setupFileLocation;
            this.fileLocationIsRelativeToInstallationRootFolder = fileLocationIsRelativeToInstallationRootFolder;
        }

        public override async Task InstallAsync(SetupState state, ProgressReporter progressReporter)
        {
            // Path.Combine returns setupFileLocation unchanged when it is already rooted, so an
            // absolute path works even with the relative flag set.
            var absoluteSetupFileLocation = fileLocationIsRelativeToInstallationRootFolder ? Path.Combine(state.RootInstallationDirectory, setupFileLocation) : setupFileLocation;

            progressReporter.Report($"Installing \"{Name}\"");

            //While we were running the sub setup synchronously we experienced a deadlock when installing multiple sub setups and the first one never triggered the WaitingForExit event.
            //The following error message appeared in the error report:
            //Error message: Callback on thread pool run down (PromptOnWindow): Cannot access a disposed object. Object name: 'MetroWindow'.
            //Therefore we now run the sub setup asynchronousely.

            var success = await Task.Run(() => StartSubSetup(Name, absoluteSetupFileLocation, progressReporter, state, "--unattended", "--hidden") == 0);
            // Only exit code 0 counts as success. Any other code, and a timeout, which returns 1,
            // is shown as an error line and a pop-up.
            if (success)
            {
                progressReporter.Report($"Installation of \"{Name}\" was successfull.");
            }
            else
            {
                progressReporter.ShowError($"Installation of \"{Name}\" failed.");
                progressReporter.ShowErrorInPopUp($"Installation of \"{Name}\" failed.");
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// Blocks until the child exits or is killed. Call it from a worker thread, as the Install
        /// and Uninstall methods do.
        /// </summary>
        private static int StartSubSetup(string name, string setupFileAbsoluteLocation, ProgressReporter progressReporter, SetupState state, params string[] arguments)
        {
            using (var setupProcess = new Process())
            {
                // Redirecting stderr requires UseShellExecute to be false.
                setupProcess.StartInfo.RedirectStandardError = true;
                setupProcess.StartInfo.UseShellExecute = false;
                setupProcess.StartInfo.CreateNoWindow = true;
                
                setupProcess.StartInfo.Arguments = string.Join(" ", arguments);
                setupProcess.StartInfo.FileName = setupFileAbsoluteLocation;

                setupProcess.ErrorDataReceived += (sender, e) =>
                {
                    if (e.Data != null)
                    {
                        // With the 25-character prefix dropped, a 30-character line keeps its last
                        // 5 characters. Lines of 25 characters or fewer pass through whole.
                        progressReporter.Report(e.Data.Length > 25 ? e.Data.Substring(25) : e.Data); //Removes timestamp string from the process output
                    }
                };

                // Registered before Start so the process is listed for its whole lifetime. It is
                // removed again before every return.
                state.RunningSubProcesses.Add(setupProcess);

                if (!setupProcess.Start())
                {
                    state.RunningSubProcesses.Remove(setupProcess);
                    throw new Exception($"Couldn't start {name} setup.");
                }

                // Must follow Start. ErrorDataReceived fires only after asynchronous reading
                // begins.
                setupProcess.BeginErrorReadLine();

                // The sub setup runs until it exits; closing the wizard stops it.
                if (!setupProcess.WaitForExit(System.Threading.Timeout.Infinite))
                {
                    try
                    {
                        setupProcess.Kill();
                        setupProcess.WaitForExit();
                        progressReporter.Report($"The {name} setup ran into a problem");
                        state.RunningSubProcesses.Remove(setupProcess);
                        return 1;
                    }
                    catch (InvalidOperationException)
                    {
                        setupProcess.WaitForExit();
                    }
                }
                state.RunningSubProcesses.Remove(setupProcess);
                return setupProcess.ExitCode;
            }
        }

        public override async Task UninstallAsync(SetupState state, ProgressReporter progressReporter)
        {
            var absoluteSetupFileLocation = fileLocationIsRelativeToInstallationRootFolder ? Path.Combine(state.RootInstallationDirectory, setupFileLocation) : setupFileLocation;

            progressReporter.Report($"Uninstalling \"{Name}\"");

            //While we were running the sub setup synchronously we experienced a deadlock when installing multiple sub setups and the first one never triggered the WaitingForExit event.
            //The following error message appeared in the error report:
            //Error message: Callback on thread pool run down (PromptOnWindow): Cannot access a disposed object. Object name: 'MetroWindow'.
            //Therefore we now run the sub setup asynchronousely.
            var success = await Task.Run(() => StartSubSetup(Name, absoluteSetupFileLocation, progressReporter, state, "--unattended", "--uninstall", "--hidden") == 0);
            if (success)
            {
                progressReporter.Report($"Deinstallation of \"{Name}\" was successfull.");
            }
            else
            {
                progressReporter.ShowError($"Deinstallation of \"{Name}\" failed.");
                progressReporter.ShowErrorInPopUp($"Deinstallation of \"{Name}\" failed.");
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// In unattended runs this component is selected only when uninstalling.
        /// </summary>
        public override Task DetermineUnattendedDefaultIsSelectedAsync(SetupState state)
        {
            IsSelected = state.IsUninstall;
            return Task.CompletedTask;
        }
    }
}
