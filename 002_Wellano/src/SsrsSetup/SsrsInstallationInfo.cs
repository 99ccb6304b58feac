using System;
using System.Collections.Generic;
using System.IO;
using SsrsSetup.Components;
using SsrsSetup.Helpers;
using SsrsSetup.Installers;
using Wellano.Setup;
using Wellano.Setup.Gui;

namespace SsrsSetup
{
	/// <summary>
	/// The data extension goes into every detected report server instance and Visual Studio report designer.
	/// </summary>
	internal sealed class SsrsInstallationInfo : IInstallationInfo
	{
		public string DefaultInstallationLocationAdmin =>
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), ProductConstants.Name);

		public string DefaultInstallationLocationUser =>
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", ProductConstants.Name);

		public IList<ProductComponent> Components { get; } = new List<ProductComponent>
		{
			new ParentComponent("Power BI Report Server", ReportServerInstanceDetector.DetectInstancesAndCreateComponents(new RegistryHelper())),
			new ParentComponent("Visual Studio", VisualStudioInstanceDetector.DetectInstancesAndCreateComponents())
		};

		public ProductSpecificState? CreateSetupState() => null;

		public ProductInstaller CreateInstaller(SetupState state, ProgressReporter progressReporter) =>
			new DataExtensionInstaller(state, progressReporter);
	}
}
