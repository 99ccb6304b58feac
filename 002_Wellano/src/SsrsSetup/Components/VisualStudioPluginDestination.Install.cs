namespace SsrsSetup.Components;

internal sealed partial class VisualStudioPluginDestination
{
	/// <summary>
	/// Copies the files that UninstallAsync deletes into the report designer's extension folder.
	/// </summary>
	private void CopyFiles()
	{
		CopyDll(extension.Filename, fullExtensionFilename);
		CopyDll("Wellano.Common.dll", fullWellanoCommonFilename);
		CopyDll("Wellano.Distillery.Common.dll", fullWellanoDistilleryFilename);
		CopyDll("Wellano.Net.dll", fullWellanoNetFilename);
	}
}
