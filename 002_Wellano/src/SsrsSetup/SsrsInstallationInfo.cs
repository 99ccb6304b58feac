/*
 * Supplies the product-specific pieces that SetupRunner asks for: default install folders for an
 * administrator and for a single user, two parent components whose children come from the report
 * server and Visual Studio detectors, the installer that does the work, and the page sequence for
 * installing or uninstalling.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SsrsSetup.Components;
using SsrsSetup.Installers;
using Wellano.Setup;
using Wellano.Setup.Components;
using Wellano.Setup.Gui;
using Wellano.Setup.Gui.Pages;

namespace SsrsSetup
{
	/// <summary>
	/// The data extension goes into every detected report server instance and Visual Studio report designer.
	/// </summary>
	internal sealed class SsrsInstallationInfo : IInstallationInfo
	{
		/// <summary>
		/// Machine-wide folder under Program Files, named after the product name passed to
		/// ProductConstants.Initialize.
		/// </summary>
		public string DefaultInstallationLocationAdmin =>
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), ProductConstants.Name);

		/// <summary>
		/// Per-user folder under the local application data, used when no elevation is wanted.
		/// </summary>
		public string DefaultInstallationLocationUser =>
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", ProductConstants.Name);

		public IList<ProductComponent> Components { get; } = new List<ProductComponent>
		{
			new ParentComponent("Power BI Report Server", ReportServerInstanceDetector.DetectInstancesAndCreateComponents(new Helpers.RegistryHelper()))
			{
				// Report server and Visual Studio folders lie under Program Files.
				RequiresAdministratorPrivileges = true
			},
			new ParentComponent("Visual Studio", VisualStudioInstanceDetector.DetectInstancesAndCreateComponents())
			{
				RequiresAdministratorPrivileges = true
			}
		};

		/// <summary>
		/// Null means the product keeps no state of its own in the setup state.
		/// </summary>
		public ProductSpecificState CreateSetupState() => null;

		public ProductInstaller CreateInstaller(SetupState state, ProgressReporter progressReporter) =>
			new DataExtensionInstaller(state, progressReporter);

		/// <summary>
		/// Going on from the page before the installation or uninstallation restarts the setup elevated where needed.
		/// </summary>
		public IList<PageContainer> CreatePages(bool isUninstall)
		{
			// Uninstalling shows just two pages, with no choice of components or destinations.
			if (isUninstall)
			{
				return new List<PageContainer>
				{
					Page(new GeneralUninstallInfoPage(), "Uninstall", true),
					Page(new ProductUninstallationPage(), "Finish")
				};
			}

			// Each parent becomes one group on the destinations page; Cast throws if any child is
			// not a PluginDestinationComponent.
			var destinations = Components
				.Select(parent => new PluginDestination(parent.Name, parent.Children.Cast<PluginDestinationComponent>().ToList()))
				.ToList();
			return new List<PageContainer>
			{
				Page(new GeneralInfoPage(), "Next"),
				Page(new LicenseAgreementPage(), "I accept"),
				Page(new PluginDestinationsPage(destinations, $"https://help.vendor.example/en/{ProductConstants.Name.ToLower()}"), "Next"),
				Page(new ChooseComponentsPage(), "Next"),
				Page(new ChooseInstallLocationPage(), "Install", true),
				Page(new ProductInstallationPage(), "Next"),
				Page(new InstallationCompletedPage(), "Finish")
			};
		}

		private static PageContainer Page(InstallationPage page, string advanceButtonText, bool elevate = false) =>
			new PageContainer { InstallationPage = page, AdvancedButtonText = advanceButtonText, ContinuationShouldElevateIfRequired = elevate };
	}
}
