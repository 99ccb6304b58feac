using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Wellano.Common;
using Wellano.Setup.Gui;

namespace Wellano.Setup.Dependencies
{
    /// <summary>
    ///     Helper class for the .NET 462 Runtime Installer and Media Feature Pack as this is the repair for all.
    /// </summary>
    internal sealed class NetRuntimeDependency : IDependency
    {
        private readonly Func<bool> predicate;
        private readonly string path;
        private readonly string name;

        public NetRuntimeDependency(string name, string path) : this(name, path, () => true)
        {
        }

        public NetRuntimeDependency(string name, string path, Func<bool> predicate)
        {
            this.name = name;
            this.path = path;
            this.predicate = predicate;
        }

        public async Task InstallAsync(ProgressReporter progressReporter)
        {
            if (predicate())
            {
                // "/repair" makes one call serve both a fresh install and a repair of an existing
                // runtime. "/norestart" leaves any required reboot to the user.
                var startInfo = new ProcessStartInfo(path)
                {
                    Arguments = "/repair /quiet /norestart"
                };

                // Progress is reported once at 0 and never moved on while the installer runs.
                progressReporter.Report("Installing " + name + "...", 0d);
                await ProcessRunner.RunAsync(startInfo);

                // Don't fail if file clean-up fails
                try
                {
                    IoHelper.DeleteFileRetry(path);
                }
                catch (IOException)
                {
                }
            }
        }

        public Task UninstallAsync(ProgressReporter progressReporter)
        {
            // Setup component dependency will always be installed so we don't need to uninstall it.
            return Task.CompletedTask;
        }
    }
}
