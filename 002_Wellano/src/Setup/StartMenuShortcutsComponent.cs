/*
 * Creates and removes shortcuts in a baseDirectory subfolder of the Start menu. Administrators use
 * the common Start menu, and other users their own. Both install and uninstall resolve the folder
 * the same way at call time. If the process runs with different privileges for each, they act on
 * different folders. Both then defer to the base implementation, which only returns a completed
 * task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using Wellano.Setup.Gui;

namespace Wellano.Setup
{
    [SuppressMessage(category: "ReSharper", checkId: "PartialMethodWithSinglePart")]
    internal sealed class StartMenuShortcutsComponent : ProductComponent
    {
        /// <summary>
        /// Enumerated on every install and uninstall, so the same sequence must be available twice.
        /// </summary>
        private readonly IEnumerable<ShortCut> shortCuts;
        private readonly string baseDirectory;

        public StartMenuShortcutsComponent(string baseDirectory, IEnumerable<ShortCut> shortCuts)
            : base(
                name: "Start Menu Shortcuts",
                defaultSelection: true,
                isOptional: true)
        {
            this.baseDirectory = baseDirectory;
            this.shortCuts = shortCuts;
        }

        public override Task InstallAsync(SetupState state, ProgressReporter progressReporter)
        {
            CreateShortcuts(state: state);
            return base.InstallAsync(state: state, progressReporter: progressReporter);
        }

        public override Task UninstallAsync(SetupState state, ProgressReporter progressReporter)
        {
            string startMenuFolder = GetStartMenuFolder();
            // If the Start menu path cannot be resolved, nothing is removed.
            if (string.IsNullOrEmpty(startMenuFolder))
                return base.UninstallAsync(state: state, progressReporter: progressReporter);

            foreach (ShortCut shortCut in shortCuts)
                ShortCut.TryRemove(rootDir: startMenuFolder, shortCut: shortCut);

            // Delete start menu folder iff there are no other shortcuts left.
            if (Directory.Exists(startMenuFolder))
            {
                try
                {
                    // Directory.Delete without recursion throws while other entries remain; that
                    // error is shown to the user instead of failing the uninstall.
                    Directory.Delete(startMenuFolder);
                }
                catch (Exception e)
                {
                    progressReporter.ShowError("Failed to delete start menu directory: " + e.Message);
                }
            }

            return base.UninstallAsync(state: state, progressReporter: progressReporter);
        }

        private string GetStartMenuFolder()
        {
            string startMenuDirectory =
                Environment.GetFolderPath(PrivilegeChecker.IsAdministrator() ? Environment.SpecialFolder.CommonStartMenu : Environment.SpecialFolder.StartMenu);
            // Path.Combine returns baseDirectory unchanged if it is rooted, so it should be a
            // relative folder name.
            return string.IsNullOrEmpty(startMenuDirectory) ? string.Empty : Path.Combine(startMenuDirectory, baseDirectory);
        }

        private void CreateShortcuts(SetupState state)
        {
            string startMenuFolder = GetStartMenuFolder();
            if (string.IsNullOrEmpty(startMenuFolder))
                return;

            // CreateDirectory does nothing if the folder already exists, so reinstalling over
            // existing shortcuts is allowed.
            Directory.CreateDirectory(startMenuFolder);

            // Each shortcut is created in the Start menu folder and resolved against the current
            // root installation directory from state.
            foreach (ShortCut shortCut in shortCuts)
                ShortCut.Create(targetDir: startMenuFolder, rootDir: state.RootInstallationDirectory, shortCut: shortCut);
        }
    }
}
