/*
 * Registers a Windows service by running the service executable with "/i", then starts it;
 * uninstalling stops the service and runs the same executable with "/u". The component is optional
 * and selected by default. Installing first checks whether the service already exists. If it does,
 * the install process is skipped, and the stored start mode and the recorded running state decide
 * whether to start it. A nonzero exit code from either process raises an InstallationException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading.Tasks;
using Wellano.Common;
using Wellano.Json;
using Wellano.Setup.Error;
using Wellano.Setup.Gui;

namespace Wellano.Setup
{
    [SuppressMessage(category: "ReSharper", checkId: "PartialMethodWithSinglePart")]
    internal sealed class InstallServiceComponent : ProductComponent
    {
        private readonly string serviceName;
        private readonly string serviceExecutable;
        /// <summary>
        /// Recorded running state of the service before setup; null means unknown. It is only
        /// consulted when the service already exists and is not set to automatic start.
        /// </summary>
        private readonly bool? isServiceRunning;

        /// <summary>
        /// Use this overload to carry a known prior running state; the two-argument overload leaves
        /// it null, which always leads to a start.
        /// </summary>
        public InstallServiceComponent(string serviceName, string serviceExecutable, bool? isServiceRunning)
            : this(serviceName: serviceName, serviceExecutable: serviceExecutable)
        {
            this.isServiceRunning = isServiceRunning;
        }

        public InstallServiceComponent(string serviceName, string serviceExecutable)
            : base(name: "Install Service",
                   defaultSelection: true,
                   isOptional: true)
        {
            this.serviceName = serviceName;
            this.serviceExecutable = serviceExecutable;
        }

        public override async Task InstallAsync(SetupState state, ProgressReporter progressReporter)
        {
            // Existence is checked once, before anything runs, and this one result drives both the
            // install branch and the start decision.
            bool isAlreadyInstalled = ServiceHelper.Exists(serviceName: serviceName);

            // Whether the automatic start is set right and a restart should not be performed.
            bool isStartSetCorrectly = false;

            // Example: an existing service with manual start and isServiceRunning false is not
            // started; with isServiceRunning null or true it is started.
            if (isAlreadyInstalled)
                isStartSetCorrectly = ServiceHelper.GetServiceStartMode(serviceName: serviceName) == ServiceStartMode.Automatic;

            // UseShellExecute must be false for CreateNoWindow to take effect, so the executable
            // runs directly with no console window.
            var processStartInfo = new ProcessStartInfo(fileName: serviceExecutable, arguments: "/i")
                                   {
                                       CreateNoWindow = true,
                                       UseShellExecute = false
                                   };

            // Install the service if it does not already exist.
            if (!isAlreadyInstalled)
            {
                progressReporter.Report($"Installing {serviceName}...");
                // A nonzero exit throws before automatic start is set, so a failed install leaves
                // no start mode change and is never started.
                int exitCode = await ProcessRunner.RunAsync(processStartInfo);
                if (exitCode != 0)
                    throw new InstallationException($"Failed to install {serviceName}: {exitCode}");

                // Only a freshly installed service gets automatic start; an existing service keeps
                // whatever start mode it had.
                ServiceHelper.SetAutomaticStart(serviceName);
            }
            else
                progressReporter.Report($"{serviceName} already installed");

            // Start the service unless it was already installed without automatic start
            // and was known not to be running before; a null isServiceRunning means
            // start regardless of the previous service run state:
            if (!isAlreadyInstalled ||
                isStartSetCorrectly ||
                !isServiceRunning.HasValue ||
                isServiceRunning.Value)
                 await Task.Run(() => ServiceHelper.Start(serviceName: serviceName, progressReporter: progressReporter));
        }

        /// <summary>
        /// A missing service is reported and treated as already uninstalled, not as an error;
        /// otherwise the service is stopped before the executable is run with "/u".
        /// </summary>
        public override async Task UninstallAsync(SetupState state, ProgressReporter progressReporter)
        {
            if (!ServiceHelper.Exists(serviceName: serviceName))
            {
                progressReporter.Report($"{serviceName} does not exist");
                return;
            }

            // Ensure the service is stopped:
            ServiceHelper.Stop(serviceName: serviceName, progressReporter: progressReporter);

            var processStartInfo = new ProcessStartInfo(fileName: serviceExecutable, arguments: "/u")
                                   {
                                       CreateNoWindow = true,
                                       UseShellExecute = false
                                   };

            progressReporter.Report($"Uninstalling {serviceName}...");
            int exitCode = await ProcessRunner.RunAsync(processStartInfo);
            // The exit code is the only failure signal used here.
            if (exitCode != 0)
                throw new InstallationException($"Failed to uninstall service: {exitCode}");
        }
    }
}
