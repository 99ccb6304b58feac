/*
 * Installs and removes a data-extension plugin in one report server instance directory. Installing
 * first runs the uninstall path to purge any earlier copy, then copies the assemblies and
 * registers them. Uninstalling deletes the plugin assembly and its two helper assemblies from the
 * bin folder, then strips their entries from rsreportserver.config and rssrvpolicy.config. Both
 * paths catch every exception, report it in a popup, in the status output and on the console, and
 * store it in Exception and SuccessfullyCompleted, which
 * DetermineIfComponentWasSuccessfullyInstalledAsync later returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using SsrsSetup.Helpers;
using Wellano.Setup.Components;
using Wellano.Setup.Gui;

namespace SsrsSetup.Components
{
    internal sealed partial class PowerBiReportServerPluginDestination : PluginDestinationComponent
    {
        private readonly string extensionPath;
        private readonly string rsReportServerConfig;
        private readonly string rsSrvPolicyConfig;
        /// <summary>
        /// UninstallAsync compares against this exact string to choose its progress wording, and
        /// uses the value as the prefix of its error messages; once PurgePreviousInstall changes
        /// it, it stays changed for the life of the object.
        /// </summary>
        private string action = "Uninstallation";
        /// <summary>
        /// Describes the entry that is removed from rsreportserver.config.
        /// </summary>
        private readonly RsDataExtension extension = RsDataExtensions.ForInterfaceVersion2020_01;
        private readonly IFileHelper fileSystem = new FileHelper();

        public PowerBiReportServerPluginDestination(string instancePath, string instanceId)
            : base($"Power BI Report Server (Id: '{instanceId}')", instancePath)
        {
            // The bin subfolder of the instance path is where the assemblies live.
            extensionPath = System.IO.Path.Combine(Path, @"bin\");
            // Plain concatenation means Path must already end with a separator, e.g. "C:\RS\"
            // gives "C:\RS\rsreportserver.config".
            rsReportServerConfig = System.IO.Path.Combine(Path + "rsreportserver.config");
            rsSrvPolicyConfig = System.IO.Path.Combine(Path + "rssrvpolicy.config");
        }

        private string WellanoCommonDll => System.IO.Path.Combine(extensionPath, "Wellano.Common.dll");
        private string WellanoNetDll => System.IO.Path.Combine(extensionPath, "Wellano.Net.dll");

        public Exception Exception { get; private set; }

        /// <summary>
        /// Holds the outcome of whichever install or uninstall ran last; a successful purge sets it
        /// to true before copying starts, so the install catch block must set it back to false.
        /// </summary>
        private bool SuccessfullyCompleted { get; set; }

        public override async System.Threading.Tasks.Task InstallAsync(Wellano.Setup.SetupState state, ProgressReporter progressReporter)
        {
            try
            {
                // UninstallAsync catches its own exceptions, so a failed purge is reported but
                // does not stop the install; its result flag is then overwritten below.
                await PurgePreviousInstall(state, progressReporter);

                progressReporter.Report($"Installing plugin for Report Server in {Path}...");
                CopyAssembliesAndAddToConfigurationFiles();
                SuccessfullyCompleted = true;
                await System.Threading.Tasks.Task.CompletedTask;
            }
            catch (Exception e)
            {
                // Full message and stack trace go to the popup, only the message goes to the
                // status output, and the trace alone goes to the console.
                progressReporter.ShowErrorInPopUp($"Plugin installation of Power BI Report Server in \"{Path}\" failed:\n\n{e.Message}\n{e.StackTrace}");
                progressReporter.ShowError($"Plugin installation of Power BI Report Server in \"{Path}\" failed:\n{e.Message}");
                progressReporter.ShowErrorOnlyInConsole($"\n{e.StackTrace}");
                SuccessfullyCompleted = false;
                Exception = e;
            }
        }

        private async System.Threading.Tasks.Task PurgePreviousInstall(Wellano.Setup.SetupState state, ProgressReporter reporter)
        {
            action = "Purging the previous installation";
            await UninstallAsync(state, reporter);
        }

        public override async System.Threading.Tasks.Task UninstallAsync(Wellano.Setup.SetupState state, ProgressReporter progressReporter)
        {
            // With the default action this reads "Removing plugin from Report Server in …"; during
            // a purge it reads "Removing previous installed plugin …".
            progressReporter.Report($"Removing {(action == "Uninstallation" ? "" : "previous installed ")}plugin from Report Server in {Path}...");
            try
            {
                DeleteAssembliesAndRemoveFromReportServerConfig();
                SuccessfullyCompleted = true;
                await System.Threading.Tasks.Task.CompletedTask;
            }
            catch (Exception e)
            {
                progressReporter.ShowErrorInPopUp($"{action} of Power BI Report Server plugin in \"{Path}\" failed:\n\n{e.Message}\n{e.StackTrace}");
                progressReporter.ShowError($"{action} of Power BI Report Server plugin in \"{Path}\" failed:\n{e.Message}");
                progressReporter.ShowErrorOnlyInConsole($"\n{e.StackTrace}");
                SuccessfullyCompleted = false;
                Exception = e;
            }
        }

        public override System.Threading.Tasks.Task DetermineUnattendedDefaultIsSelectedAsync(Wellano.Setup.SetupState state)
        {
            // In unattended setups this component is always selected.
            IsSelected = true;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public override Task<bool> DetermineIfComponentWasSuccessfullyInstalledAsync()
        {
            return System.Threading.Tasks.Task.FromResult(SuccessfullyCompleted);
        }

        private void DeleteAssembliesAndRemoveFromReportServerConfig()
        {
            // Files are deleted before the config files are edited, so a delete that throws leaves
            // both configs untouched.
            fileSystem.DeleteFile(FullAssemblyPath);
            fileSystem.DeleteFile(WellanoCommonDll);
            fileSystem.DeleteFile(WellanoNetDll);

            DataExtensionConfigurator configurator = new DataExtensionConfigurator(fileSystem, rsReportServerConfig);
            configurator.RemoveDataExtension(extension);

            // The policy configurator receives the same three paths, but removal matches code
            // groups by their fixed name rather than by these paths.
            ReportServerPolicyConfigurator policyConfigurator = new ReportServerPolicyConfigurator(fileSystem, rsSrvPolicyConfig, new[] { FullAssemblyPath, WellanoCommonDll, WellanoNetDll });
            policyConfigurator.RemoveDataExtension();
        }

        /// <summary>
        /// Reads the embedded resource "SsrsSetup.Resources." plus filename, buffers it whole in
        /// memory and overwrites the target file. A missing resource yields a null stream and ends
        /// in an exception at CopyTo.
        /// </summary>
        private static void CopyDll(string filename, string path)
        {
            string resName = "SsrsSetup.Resources." + filename;
            MemoryStream memoryStream = new MemoryStream();

            using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resName))
            {
                resource.CopyTo(memoryStream);
                var bytes = memoryStream.ToArray();
                File.WriteAllBytes(path, bytes);
            }
        }
    }
}
