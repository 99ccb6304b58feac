/*
 * Parses arguments, builds the setup state and runs either the console or the GUI flow, returning
 * a process exit code. ForceSetupToCancelException yields 1 with no message. Other exceptions are
 * reported on the console or in a message box, and also yield 1.
 */
using System;
using System.IO;
using System.Windows;
using Wellano.Json;
using Wellano.Setup.Config;
using Wellano.Setup.Error;
using Wellano.Setup.Gui;

namespace Wellano.Setup
{
    static class SetupRunner
    {
        public static int Run(string[] args, Func<IInstallationInfo> createInstallationInfo)
        {
            // Parsing happens outside the try block so the catch can choose the error channel. A
            // parse failure therefore propagates out of Run unhandled.
            var configuration = SetupConfiguration.FromArguments(args);

            try
            {
                var info = createInstallationInfo();
                var state = SetupStateFromInstallationInfoAndConfig(info, configuration);

                return
                    configuration.IsConsole
                        ? ExecuteConsole(args, info, state, configuration)
                        : ExecuteGui(info, state, configuration);
            }
            catch (ForceSetupToCancelException)
            {
                return 1;
            }
            catch (Exception e)
            {
                return configuration.IsConsole ? ShowErrorConsole(e) : ShowErrorGui(e);
            }
        }

        static SetupState SetupStateFromInstallationInfoAndConfig(IInstallationInfo info, SetupConfiguration config)
        {
            var state = SetupState.FromInstallationInfo(info, config.IsUninstall);

            // ReadJson is applied to the state already built from info, so what it reads is
            // layered on top of that state.
            if (config.StateJson != null)
            {
                using var stringReader = new StringReader(config.StateJson);
                var jsonReader = new JsonReader(stringReader);

                state.ReadJson(jsonReader);
            }

            return state;
        }

        static int ExecuteGui(IInstallationInfo info, SetupState state, SetupConfiguration config)
        {
            // When no page index was given, the GUI starts at page 0.
            GuiHandler.RunGui(info, state, config.PageIndex ?? 0, config.IsUninstall);

            return 0;
        }

        static int ExecuteConsole(string[] args, IInstallationInfo info, SetupState state, SetupConfiguration config)
        {
            // A console run without administrator rights relaunches itself elevated with the same
            // arguments. This process then returns 1.
            if (!PrivilegeChecker.IsAdministrator())
            {
                ProcessRunner.ElevateSelf(args);

                return 1;
            }

            // Blocks until the asynchronous console run finishes, so its exceptions reach the
            // catch in Run.
            ConsoleHandler.RunConsoleAsync(info, state, config.IsUninstall).GetAwaiter().GetResult();

            return 0;
        }

        static int ShowErrorConsole(Exception ex)
        {
            Console.WriteLine($"An error occurred while running the setup:{Environment.NewLine}{ex}");

            return 1;
        }

        static int ShowErrorGui(Exception ex)
        {
            MessageBox.Show(
                $"An error occurred while running the setup:{Environment.NewLine}{Environment.NewLine}{ex}",
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);

            return 1;
        }
    }
}
