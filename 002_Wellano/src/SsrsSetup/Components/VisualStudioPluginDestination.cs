/*
 * Installs and removes a report-designer data extension in one Visual Studio instance's SSRS
 * extension folder. The constructors pick the extension by year and precompute every target path.
 * InstallAsync first runs UninstallAsync through PurgePreviousInstall, then copies the files and
 * registers the extension in RSReportDesigner.config. Both install and uninstall catch any
 * failure, report it, and store it in Exception. SuccessfullyCompleted is exposed through
 * DetermineIfComponentWasSuccessfullyInstalledAsync.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using SsrsSetup.Helpers;
using Wellano.Setup;
using Wellano.Setup.Gui;

namespace SsrsSetup.Components;

internal sealed partial class VisualStudioPluginDestination : Wellano.Setup.Components.PluginDestinationComponent
{
	private readonly IFileHelper fileSystem = new FileHelper();
	private readonly string fullExtensionFilename;
	private readonly string fullWellanoCommonFilename;
	private readonly string fullWellanoDistilleryFilename;
	private readonly string fullWellanoNetFilename;
	private readonly string fullRsReportDesignerConfigFilename;

	private const string RelativeExtensionPath = @"Common7\IDE\CommonExtensions\Microsoft\SSRS\";
	private readonly RsDataExtension extension;

	public VisualStudioPluginDestination(string year, string instancePath) : base("Visual Studio " + year, instancePath)
	{
		// Only the exact string "2022" selects the 2023_05 interface; any other year, such as
		// "2019", gets 2020_05.
		extension = year == "2022" ? RsDataExtensions.ForInterfaceVersion2023_05 : RsDataExtensions.ForInterfaceVersion2020_05;
		// Path is the instance path from the base class; for "C:\VS" this gives
		// "C:\VS\Common7\IDE\CommonExtensions\Microsoft\SSRS\" followed by the extension's file
		// name.
		fullExtensionFilename = System.IO.Path.Combine(Path, RelativeExtensionPath, extension.Filename);
		fullWellanoCommonFilename = System.IO.Path.Combine(Path, RelativeExtensionPath, "Wellano.Common.dll");
		fullWellanoDistilleryFilename = System.IO.Path.Combine(Path, RelativeExtensionPath, "Wellano.Distillery.Common.dll");
		fullWellanoNetFilename = System.IO.Path.Combine(Path, RelativeExtensionPath, "Wellano.Net.dll");
		fullRsReportDesignerConfigFilename = System.IO.Path.Combine(Path, RelativeExtensionPath, "RSReportDesigner.config");
	}

	/// <summary>
	/// Same setup as the other constructor, but it also passes a status, which goes to the base
	/// before the instance path.
	/// </summary>
	public VisualStudioPluginDestination(string year, string instancePath, string status) : base("Visual Studio " + year, status, instancePath)
	{
		extension = year == "2022" ? RsDataExtensions.ForInterfaceVersion2023_05 : RsDataExtensions.ForInterfaceVersion2020_05;
		fullExtensionFilename = System.IO.Path.Combine(Path, RelativeExtensionPath, extension.Filename);
		fullWellanoCommonFilename = System.IO.Path.Combine(Path, RelativeExtensionPath, "Wellano.Common.dll");
		fullWellanoDistilleryFilename = System.IO.Path.Combine(Path, RelativeExtensionPath, "Wellano.Distillery.Common.dll");
		fullWellanoNetFilename = System.IO.Path.Combine(Path, RelativeExtensionPath, "Wellano.Net.dll");
		fullRsReportDesignerConfigFilename = System.IO.Path.Combine(Path, RelativeExtensionPath, "RSReportDesigner.config");
	}

	private bool SuccessfullyCompleted { get; set; }

	public Exception? Exception { get; private set; }

	public override async Task InstallAsync(SetupState state, ProgressReporter progressReporter)
	{
		try
		{
			await PurgePreviousInstall(state, progressReporter);

			progressReporter.Report($"Installing plugin for {Name} Report Designer in {Path}...");
			// Cleared before any work, so a failure partway through leaves the component reported
			// as not installed.
			SuccessfullyCompleted = false;
			CopyFiles();
			// Registers the extension in the designer config after the files have been copied.
			new DataExtensionConfigurator(fileSystem, fullRsReportDesignerConfigFilename).AddDataExtension(extension);
			SuccessfullyCompleted = true;

			// The body does no real awaiting; this await only gives the async method something to
			// await.
			await Task.CompletedTask;
		}
		catch (Exception exception) // intentionally swallow exceptions in this step as it is not required for main functionality
		{
			progressReporter.ShowErrorInPopUp($"Installation of {Name} plugin in \"{Path}\" failed:\n\n{exception.Message}\n{exception.StackTrace}");
			progressReporter.ShowError($"Installation of {Name} plugin in \"{Path}\" failed:\n{exception.Message}");
			progressReporter.ShowErrorOnlyInConsole($"\n{exception.StackTrace}");
			SuccessfullyCompleted = false;
			Exception = exception;
		}
	}

	public override async Task UninstallAsync(SetupState state, ProgressReporter progressReporter)
	{
		try
		{
			// With action "Uninstallation" the message reads "Removing plugin from ..."; during a
			// purge it reads "Removing previous installed plugin from ...".
			progressReporter.Report($"Removing {(action == "Uninstallation" ? "" : "previous installed ")}plugin from {Name} Report Designer in {Path}...");
			SuccessfullyCompleted = false;
			fileSystem.DeleteFile(fullExtensionFilename);
			fileSystem.DeleteFile(fullWellanoCommonFilename);
			fileSystem.DeleteFile(fullWellanoDistilleryFilename);
			fileSystem.DeleteFile(fullWellanoNetFilename);
			// The config entry is removed after the four files have been deleted.
			new DataExtensionConfigurator(fileSystem, fullRsReportDesignerConfigFilename).RemoveDataExtension(extension);
			SuccessfullyCompleted = true;

			await Task.CompletedTask;
		}
		catch (Exception exception) // intentionally swallow exceptions in this step as it is not required for main functionality
		{
			progressReporter.ShowErrorInPopUp($"{action} of {Name} plugin in \"{Path}\" failed:\n\n{exception.Message}\n{exception.StackTrace}");
			progressReporter.ShowError($"{action} of {Name} plugin in \"{Path}\" failed:\n{exception.Message}");
			progressReporter.ShowErrorOnlyInConsole($"\n{exception.StackTrace}");
			SuccessfullyCompleted = false;
			Exception = exception;
		}
	}

	private async Task PurgePreviousInstall(SetupState state, ProgressReporter reporter)
	{
		// This static field is reset after the purge, so a later uninstall uses its own wording.
		action = "Purging the previous installation";
		// UninstallAsync catches its own exceptions, so a failed purge is reported but does not
		// stop the installation that follows.
		await UninstallAsync(state, reporter);
		action = "Uninstallation";
	}

	public override async Task DetermineUnattendedDefaultIsSelectedAsync(SetupState state)
	{
		// In unattended mode this component is always selected.
		IsSelected = true;

		await Task.CompletedTask;
	}

	public override Task<bool> DetermineIfComponentWasSuccessfullyInstalledAsync()
	{
		return Task.FromResult(SuccessfullyCompleted);
	}

	private static void CopyDll(string filename, string path)
	{
		// Embedded resources are looked up under the "SsrsSetup.Resources." prefix plus the file
		// name.
		string dllName = "SsrsSetup.Resources." + filename;
		var memoryStream = new MemoryStream();
		using var executingAssemblyStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(dllName);
		executingAssemblyStream.CopyTo(memoryStream);
		byte[] dataArray = memoryStream.ToArray();
		// The resource is buffered in memory and then written in one call, which replaces any
		// existing file at path.
		File.WriteAllBytes(path, dataArray);
	}

	/// <summary>
	/// Because this field is static, every instance shares it, so a purge running in one instance
	/// changes the wording used by all of them.
	/// </summary>
	private static string action = "Uninstallation";
}
