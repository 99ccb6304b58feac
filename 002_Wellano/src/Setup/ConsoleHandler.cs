/*
 * Runs setup without a window. It restores the component selection saved by an earlier run, fills
 * in unattended defaults, runs the installer or uninstaller, then writes the resulting selection
 * back to the same file. Progress and errors go through a console reporter.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Wellano.Json;
using Wellano.Setup.Components;
using Wellano.Setup.Error;
using Wellano.Setup.Gui;
using Wellano.Setup.Serialization;

namespace Wellano.Setup
{
	internal static class ConsoleHandler
	{
		public static async Task RunConsoleAsync(IInstallationInfo installationInfo, SetupState state, bool isUninstall)
		{
			ProgressReporter progressReporter = new ProgressReporterConsole();
			progressReporter.Start();
			
			// The selection file sits in the installation root, so a later run in that directory
			// reads it back.
			var selection = Path.Combine(state.RootInstallationDirectory, "selection.json");
			try
			{
				var selected = JsonReader.FromFile<SelectedComponentDictionary>(selection);
				state.Components.ApplySelection(selected);
			} 
			catch(Exception)
			{
				// ignored, no selection exists, just continue
			}

			try
			{
				foreach (var child in state.Components)
				{
					// Only top-level components and their direct children get unattended defaults;
					// deeper levels are not visited.
					await DetermineUnattendedDefaultsAsync(state, child);
				}
			}
			catch (ForceSetupToCancelException e)
			{
				// The stage is set first, then the error is shown and the run marked failed before
				// the exception propagates.
				if (state.IsUninstall)
				{
					progressReporter.SetStage("Uninstalling...");
				}
				else
				{
					progressReporter.SetStage("Installing...");
				}

				progressReporter.ShowError(e.Message);
				progressReporter.Complete(false);
				throw;
			}

			var installer = installationInfo.CreateInstaller(state, progressReporter);

			if (isUninstall)
			{
				await installer.UninstallAsync();
			}
			else
			{
				await installer.InstallAsync();
			}

			var currentSelection = SelectedComponentDictionary.CreateFromProductComponents(state.Components);
			JsonWriter.ToFile(currentSelection, selection);
		}

		private static async Task DetermineUnattendedDefaultsAsync(SetupState state, ProductComponent component)
		{
			await component.DetermineUnattendedDefaultIsSelectedAsync(state);

			foreach (var child in component.Children)
			{
				await child.DetermineUnattendedDefaultIsSelectedAsync(state);
			}
		}
	}
}
