/*
 * Copies the embedded "license.json" resource into the root installation directory under
 * LicenseName. It also leaves an empty marker file, named by CreateHashFileName from the resource
 * stream. On removal, that marker lets the code tell the shipped license from one that was
 * replaced later. Installing never overwrites an existing license. Every failure is reported
 * through ProgressReporter and never rethrown. Removal derives the marker name from the installed
 * file and deletes the license only if that marker exists. It then deletes every "*.licensehash"
 * file in the root directory.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Wellano.Common;
using Wellano.Setup.Gui;

namespace Wellano.Setup
{
    [SuppressMessage(category: "ReSharper", checkId: "BaseMethodCallWithDefaultParameter")]
    internal partial class LicenseInstaller
    {
        /// <summary>
        /// Name of the license file in the installation directory.
        /// </summary>
        protected string LicenseName { get; }

        /// <summary>
        /// The <see cref="ProgressReporter">reporter</see> that will report
        /// the progress to the UI. 
        /// </summary>
        protected ProgressReporter ProgressReporter { get; }

        /// <summary>
        /// The global setup state.
        /// </summary>
        protected SetupState State { get; }

        /// <summary>
        /// Only stores references; State.RootInstallationDirectory is read when each method runs,
        /// so a later change of the root directory is honoured.
        /// </summary>
        public LicenseInstaller(string licenseName, ProgressReporter progressReporter, SetupState state)
        {
            LicenseName = licenseName;
            ProgressReporter = progressReporter;
            State = state;
        }

        /// <summary>
        /// Extracts a license named <c>license.json</c> from the setup and stores it as
        /// <see cref="LicenseName"/> in the <see cref="SetupState.RootInstallationDirectory"/>.
        /// </summary>
        public virtual async Task InstallLicenseAsync()
        {
            string licensePath = Path.Combine(path1: State.RootInstallationDirectory, path2: LicenseName);

            // An existing license is kept as is and gets no marker, so removal will later treat it
            // as custom.
            if (File.Exists(licensePath))
            {
                ProgressReporter.Report("License already exists");
                return;
            }
            try
            {
                // The outer catch also covers the FileNotFoundException thrown below, so a missing
                // resource ends as a progress message only.
                using (Stream resourceStream = ResourceManager.GetResourceStream("license.json"))
                {
                    if (resourceStream == null)
                        throw new FileNotFoundException("License 'license.json' missing in resources");

                    try
                    {
                        ProgressReporter.Report("Installing license");
                        // FileMode.CreateNew refuses to overwrite a file that appeared after the
                        // File.Exists check; that case is reported as an existing license.
                        using (var fileStream = IoHelper.OpenFileRetryWrite(path: licensePath,
                                                                                fileMode: FileMode.CreateNew,
                                                                                fileShare: FileShare.None))
                        {
                            await resourceStream.CopyToAsync(fileStream);
                        }

                        // Put a hashfile indicating the special license for later upgrade/uninstallation/repair.
                        resourceStream.Seek(0L, SeekOrigin.Begin);
                        // CopyToAsync left the stream at its end, so it was rewound to compute the
                        // name over the full content. The created file is disposed at once,
                        // leaving it empty.
                        using (File.Create(CreateHashFileName(stream: resourceStream)))
                        {
                        }
                    }
                    catch (FileExistsException)
                    {
                        ProgressReporter.Report("License already exists");
                    }
                    catch (Exception)
                    {
                        // Any other failure, including creating the marker, is reported, and the
                        // license file written so far is left in place.
                        ProgressReporter.Report("Failed to extract license");
                    }
                }
            }
            catch (Exception)
            {
                ProgressReporter.Report("Failed to extract license");
            }
        }

        /// <summary>
        /// Runs synchronously and returns a completed task.
        /// </summary>
        public virtual Task RemoveLicenseAsync()
        {
            string hashFileName = null;
            string filename = Path.Combine(path1: State.RootInstallationDirectory, path2: LicenseName);
            try
            {
                // A missing or unreadable license raises an IOException, leaving hashFileName
                // null, so the else branch below also reports it as custom.
                using (var stream = File.OpenRead(filename))
                    hashFileName = CreateHashFileName(stream: stream);
            }
            catch (IOException)
            {
                ProgressReporter.Report("License file not found");
            }
            // If the file was changed so that CreateHashFileName returns another name, no marker
            // matches and the file is kept.
            if (hashFileName != null && File.Exists(hashFileName))
            {
                try
                {
                    ProgressReporter.Report("Deleting default license...");
                    // IOExceptions from deletion are ignored, so a locked license silently stays.
                    IoHelper.DeleteFileRetry(fileName: filename);
                }
                catch (IOException)
                {
                }
            }
            else
                ProgressReporter.Report("Skipping deletion of custom license");
            // Always delete previous hashfiles:
            foreach (string path in Directory.GetFiles(State.RootInstallationDirectory, searchPattern: "*.licensehash"))
            {
                try
                {
                    // Marker files are removed whether or not the license itself was deleted,
                    // again ignoring IOExceptions.
                    IoHelper.DeleteFileRetry(path);
                }
                catch (IOException)
                {
                }
            }

            return Task.CompletedTask;
        }
    }
}
