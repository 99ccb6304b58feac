using System.Collections.Generic;
using Wellano.Setup.Gui;

namespace Wellano.Setup
{
	/// <summary>
	/// What a product tells the setup framework: where it installs, its components, its
	/// installer and the pages of its wizard.
	/// </summary>
	internal interface IInstallationInfo
	{
		string DefaultInstallationLocationAdmin { get; }

		string DefaultInstallationLocationUser { get; }

		IList<ProductComponent> Components { get; }

		ProductSpecificState CreateSetupState();

		ProductInstaller CreateInstaller(SetupState state, ProgressReporter progressReporter);

		/// <summary>
		/// The wizard pages in order; called on the UI thread once the window exists.
		/// </summary>
		IList<PageContainer> CreatePages(bool isUninstall);
	}
}
