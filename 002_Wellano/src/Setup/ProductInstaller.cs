/*
 * Runs a product's install and uninstall as a fixed sequence of shared steps, calling abstract
 * hooks that subclasses supply for purging an old install, product-specific work and the license
 * file name. Both flows share one SetupState, which holds the root directory and the component
 * tree, and one ProgressReporter. Each flow calls Complete(true) at its end, or Complete(false)
 * before rethrowing any exception. Install copies the running setup executable into the root
 * directory and registers it with "--uninstall" plus a shortcut. It then removes unselected root
 * components and installs the selected ones depth-first. Uninstall undoes components
 * children-first in reverse order, then removes the license, registry key, shortcut and
 * selection.json.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Wellano.Common;
using Wellano.Json;
using Wellano.Setup.Components;
using Wellano.Setup.Error;
using Wellano.Setup.Gui;
using Wellano.Setup.Serialization;

namespace Wellano.Setup
{
	internal abstract class ProductInstaller
	{
		private readonly string name;
		private readonly Version version;

		protected ProductInstaller(string name, Version version, SetupState state, ProgressReporter progressReporter)
		{
			this.name = name;
			this.version = version;
			State = state;
			ProgressReporter = progressReporter;
		}

		protected abstract string LicenseFileName { get; }

		protected ProgressReporter ProgressReporter { get; }

		protected SetupState State { get; }

		protected abstract Task PurgePreviousInstallAsync();

		/// <summary>
		/// Virtual so a subclass can supply its own license installer; InstallLicenseAsync and
		/// RemoveLicenseAsync each create a fresh instance through this method.
		/// </summary>
		protected virtual LicenseInstaller CreateLicenseInstaller()
		{
			return new LicenseInstaller(LicenseFileName, ProgressReporter, State);
		}

		/// <summary>
		/// Returns the path that the uninstall registration and shortcut point at. The path
		/// comparison ignores case, so when setup already runs from the root directory nothing is
		/// copied. Otherwise any existing file of the same name there is overwritten.
		/// </summary>
		private string CopySetupToInstallationFolder()
		{
			ProcessModule? mainModule = Process.GetCurrentProcess().MainModule;
			if (mainModule == null)
			{
				throw new InstallationException("Failed to determine own path");
			}

			string sourceFile = mainModule.FileName!;
			string filename = Path.GetFileName(sourceFile);

			string destinationFile = Path.Combine(State.RootInstallationDirectory, filename);

			if (sourceFile.Equals(destinationFile, StringComparison.OrdinalIgnoreCase))
			{
				return sourceFile;
			}

			File.Copy(sourceFile, destinationFile, true);
			return destinationFile;
		}

		/// <summary>
		/// Installs the parent before its children and recurses only into selected children, so a
		/// selected child under an unselected parent is never reached.
		/// </summary>
		private async Task InstallComponentAsync(ProductComponent component)
		{
			await component.InstallAsync(State, ProgressReporter);

			foreach (ProductComponent child in component.Children.Where(c => c.IsSelected))
			{
				await InstallComponentAsync(child);
			}
		}

		protected abstract Task InstallInternalAsync();

		protected virtual async Task InstallLicenseAsync()
		{
			await CreateLicenseInstaller().InstallLicenseAsync();
		}

		private void PersistSelectedComponents()
		{
			// DeleteSelectedComponentsFile removes this same path during uninstall.
			string selectionJsonFile = Path.Combine(State.RootInstallationDirectory, "selection.json");
			JsonWriter.ToFile(SelectedComponentDictionary.CreateFromProductComponents(State.Components),
				selectionJsonFile);
		}

		public async Task InstallAsync()
		{
			try
			{
				ProgressReporter.SetStage("Installing...", false);

				// The directory is created first because SetCurrentDirectory throws for a missing
				// directory; relative paths used later resolve against this root.
				Directory.CreateDirectory(State.RootInstallationDirectory);
				Directory.SetCurrentDirectory(State.RootInstallationDirectory);

				await PurgePreviousInstallAsync();

				// copy setup for uninstall
				string publicSetupFile = CopySetupToInstallationFolder();

				// register uninstall
				string args = "\"" + publicSetupFile + "\" --uninstall";
				// The executable path is quoted so spaces survive, e.g. C:\Apps\X\setup.exe gives
				// "C:\Apps\X\setup.exe" --uninstall.
				RegistryHelper.CreateUninstallRegistryKey(name, version, State.RootInstallationDirectory,
					publicSetupFile, args);

				//create uninstall shortcut
				ShortCut.Create(
					Path.ChangeExtension(Path.Combine(State.RootInstallationDirectory, "Uninstall " + name), "lnk"),
					"Uninstall " + name,
					publicSetupFile,
					"--uninstall",
					string.Empty, 0, Gui.PrivilegeChecker.IsAdministrator()
				);

				// persist selected components
				bool somethingChanged = State.Components.Any(c => c.HasSelectionChanged);
				// selection.json is only rewritten when some root component reports a changed
				// selection; otherwise any existing file is left as it is.
				if (somethingChanged)
				{
					PersistSelectedComponents();
				}

				// remove removable components (can happen for old uninstallers)
				IList<ProductComponent> rootComponents = State.Components;
				// Unselected roots are uninstalled before anything is installed; sub-setup
				// components are excluded here even when unselected.
				IEnumerable<ProductComponent> removableroot =
					rootComponents.Where(x => !x.IsSelected && !(x is ExecuteSubSetupComponent));

				foreach (ProductComponent component in removableroot)
				{
					await UninstallComponentAsync(component);
				}

				// install selected components
				IEnumerable<ProductComponent> requiredroot =
					State.Components.Where(c => c.IsSelected);

				foreach (ProductComponent component in requiredroot)
				{
					await InstallComponentAsync(component);
				}

				// Product-specific work runs after all components are installed, and the license
				// is installed last.
				await InstallInternalAsync();
				await InstallLicenseAsync();

				// A failed check throws ForceSetupToCancelException, which the catch below turns
				// into Complete(false) before rethrowing.
				bool success = await DetermineIfAllComponentsWereSuccessfullyInstalledAsync(State);
				if (!success)
				{
					const string message = "Not all components were successfully installed. The Setup will be aborted.";
					ProgressReporter.ShowErrorInPopUp(message);
					ProgressReporter.ShowError(message);
					throw new ForceSetupToCancelException();
				}

				ProgressReporter.Complete(true);
			}
			catch (Exception)
			{
				ProgressReporter.Complete(false);
				throw;
			}
		}

		/// <summary>
		/// Checks only selected root components and stops at the first failure, so later components
		/// are not checked.
		/// </summary>
		private static async Task<bool> DetermineIfAllComponentsWereSuccessfullyInstalledAsync(SetupState state)
		{
			foreach (ProductComponent component in state.Components.Where(x => x.IsSelected))
			{
				if (!await DetermineIfComponentWasSuccessfullyInstalledAsync(component))
				{
					return false;
				}
			}

			return true;
		}

		private static async Task<bool> DetermineIfComponentWasSuccessfullyInstalledAsync(ProductComponent component)
		{
			bool wasSuccessful = await component.DetermineIfComponentWasSuccessfullyInstalledAsync();
			if (!wasSuccessful)
			{
				return false;
			}

			foreach (ProductComponent subComponent in component.Children.Where(x => x.IsSelected))
			{
				if (!await DetermineIfComponentWasSuccessfullyInstalledAsync(subComponent))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Uninstalls all children in reverse order before their parent, whether or not they are
		/// selected. A failing component is only reported, so the uninstall continues with the next
		/// one.
		/// </summary>
		private async Task UninstallComponentAsync(ProductComponent component)
		{
			foreach (ProductComponent child in component.Children.Reverse())
			{
				await UninstallComponentAsync(child);
			}

			try
			{
				await component.UninstallAsync(State, ProgressReporter);
			}
			catch (Exception e)
			{
				ProgressReporter.ShowError(
					$"Failed to uninstall component {component.Name}: {e.Message}");
			}
		}

		protected abstract Task UninstallInternalAsync();

		protected virtual async Task RemoveLicenseAsync()
		{
			await CreateLicenseInstaller().RemoveLicenseAsync();
		}

		private void DeleteSelectedComponentsFile()
		{
			IoHelper.DeleteFileRetry(Path.Combine(State.RootInstallationDirectory, "selection.json"));
		}

		public async Task UninstallAsync()
		{
			try
			{
				// Kept so the directory can be assigned back to State at the end of a successful
				// uninstall.
				string currentInstallationFolder = State.RootInstallationDirectory;

				// A missing root directory returns early without calling Complete.
				if (!Directory.Exists(State.RootInstallationDirectory))
				{
					return;
				}

				Directory.SetCurrentDirectory(State.RootInstallationDirectory);

				ProgressReporter.SetStage("Uninstalling...", false);


				// Product-specific removal runs before the components, the reverse of the install
				// order.
				await UninstallInternalAsync();

				IEnumerable<ProductComponent> componentsToUninstall = State.Components.Reverse();
				foreach (ProductComponent component in componentsToUninstall)
				{
					await UninstallComponentAsync(component);
				}


				// A false result from the shared check aborts the uninstall before the license,
				// registry key and shortcut are removed.
				bool success = await DetermineIfAllComponentsWereSuccessfullyInstalledAsync(State);
				if (!success)
				{
					const string message =
						"Not all components were successfully uninstalled. The Setup will return failed.";
					ProgressReporter.ShowErrorInPopUp(message);
					ProgressReporter.ShowError(message);
					throw new ForceSetupToCancelException();
				}

				await RemoveLicenseAsync();


				// A registry failure is reported with its stack trace but does not stop the
				// remaining cleanup.
				try
				{
					RegistryHelper.RemoveUninstallRegistryKey(name, false);
				}
				catch (Exception e)
				{
					ProgressReporter.ShowError($"{e.Message}{Environment.NewLine}{e.StackTrace}");
				}

				string uninstallShortcutFileName =
					Path.ChangeExtension(Path.Combine(State.RootInstallationDirectory, "Uninstall " + name), "lnk");
				// Deletion errors are ignored; if the shortcut deletion throws, the selection file
				// is not deleted.
				try
				{
					IoHelper.DeleteFileRetry(uninstallShortcutFileName);
					DeleteSelectedComponentsFile();
				}
				catch (Exception)
				{
				}

				State.RootInstallationDirectory = currentInstallationFolder;

				ProgressReporter.Complete(true);
			}
			catch (Exception)
			{
				ProgressReporter.Complete(false);
				throw;
			}
		}
	}
}
