/*
 * Installs a product component by taking an LZMA-compressed package from embedded resources,
 * decoding it whole into memory and passing the result to InstallerArchive for extraction, then
 * installing each dependency in list order. Uninstalling runs the other way: dependencies come off
 * first, then the paths named in a separate file-list resource are deleted under the installation
 * root. Stage and per-item messages go through the supplied ProgressReporter.
 */
using System;
using System.Collections.Generic;
using Wellano.Setup.Dependencies;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Wellano.Common;
using Wellano.Setup.Compression;
using Wellano.Setup.Gui;

namespace Wellano.Setup
{
    internal class ExtractsFilesComponent : ProductComponent
    {
        /// <summary>
        /// Resource holding the LZMA-compressed package; if it is missing, InstallAsync throws
        /// FileNotFoundException before anything is extracted.
        /// </summary>
        private readonly string resourceName;
        /// <summary>
        /// Resource listing installed paths, one per line, relative to the installation root; it is
        /// read only during uninstall.
        /// </summary>
        private readonly string fileListName;

        public ExtractsFilesComponent(string name, string resourceName, string fileListResourceName, bool defaultSelection, bool isOptional)
            : base(name, defaultSelection, isOptional)
        {
            this.fileListName = fileListResourceName;
            this.resourceName = resourceName;
        }

        /// <summary>
        /// Installed in list order after extraction, and uninstalled in the same order before any
        /// files are removed.
        /// </summary>
        public IList<IDependency> Dependencies { get; } = new List<IDependency>();
        public override async Task InstallAsync(SetupState state, ProgressReporter progressReporter)
        {
            progressReporter.SetStage($"Decompressing {this.Name}...", true);

            using (Stream archiveStream = ResourceManager.GetResourceStream(this.resourceName)
                ?? throw new FileNotFoundException($"Package '{this.resourceName}' missing in resources"))
            {
                // The whole decoded package is held as one byte array, so memory use grows with
                // the uncompressed size.
                byte[] uncompressedPackage = await LzmaFile.DecodeInMemoryAsync(archiveStream);

                progressReporter.SetStage($"Extracting {this.Name}...", true);

                using (Stream packageStream = new MemoryStream(uncompressedPackage))
                {
                    await new InstallerArchive(packageStream).ExtractAsync(state, progressReporter);
                }
            }

            progressReporter.SetStage("Installing dependencies...", false);
            foreach (IDependency dependency in this.Dependencies)
            {
                await dependency.InstallAsync(progressReporter);
            }
        }

        private async Task<IList<string>> GetFileListAsync()
        {
            using (Stream fileListStream = ResourceManager.GetResourceStream(this.fileListName) ??
                    throw new FileNotFoundException($"File list '{this.fileListName}' missing in resources"))
            {
                var lines = new List<string>();

                // UTF-8 without byte-order-mark detection; leaveOpen is true, so the outer using
                // disposes the resource stream.
                using (var reader = new StreamReader(fileListStream, Encoding.UTF8, false, 1024, true))
                {
                    while (true)
                    {
                        string line = await reader.ReadLineAsync();
                        if (line == null)
                        {
                            break;
                        }

                        if (!string.IsNullOrEmpty(line))
                        {
                            lines.Add(line);
                        }
                    }

                    return lines;
                }
            }
        }
        private async Task RemoveFilesAsync(SetupState state, ProgressReporter progressReporter)
        {
            IList<string> lines = await this.GetFileListAsync();

            // Directories are only collected here and deleted after all files, because a
            // non-recursive Directory.Delete fails on a directory that still has contents.
            IList<string> directories = new List<string>();
            foreach (string line in lines)
            {
                string file = Path.Combine(state.RootInstallationDirectory, line);
                // Any failure on an entry, such as a path that no longer exists, is swallowed so
                // the rest of the list is still processed.
                try
                {
                    FileAttributes attributes = File.GetAttributes(file);
                    if (attributes.HasFlag(FileAttributes.Directory))
                    {
                        directories.Add(file);
                    }
                    else
                    {
                        progressReporter.Report($"Removing {line}...");
                        IoHelper.DeleteFileRetry(file);
                    }
                }
                catch (Exception)
                {
                }
            }

            // Reverse list order tries later-listed entries first, so a subdirectory listed after
            // its parent is removed before the parent; a directory that is still not empty stays.
            foreach (string directory in directories.Reverse())
            {
                try
                {
                    Directory.Delete(directory);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// If the file-list resource is missing, RemoveFilesAsync throws after the dependencies
        /// have already been uninstalled.
        /// </summary>
        public override async Task UninstallAsync(SetupState state, ProgressReporter progressReporter)
        {
            progressReporter.SetStage("Uninstalling dependencies...", false);
            foreach (IDependency dependency in this.Dependencies)
            {
                await dependency.UninstallAsync(progressReporter);
            }

            progressReporter.SetStage($"Removing {this.Name}...", true);
            await this.RemoveFilesAsync(state, progressReporter);
        }
    }
}
