using System.Threading.Tasks;
using Wellano.Setup;
using Wellano.Setup.Gui;

namespace SsrsSetup.Installers
{
	/// <summary>
	/// The work is done by the plugin destination components, which purge their previous copy themselves.
	/// </summary>
	internal sealed class DataExtensionInstaller : ProductInstaller
	{
		public DataExtensionInstaller(SetupState state, ProgressReporter progressReporter)
			: base(ProductConstants.Name, ProductConstants.Version, state, progressReporter)
		{
		}

		/// <summary>
		/// The data extension carries no licence file, so none is installed or removed.
		/// </summary>
		protected override string LicenseFileName => string.Empty;

		protected override Task InstallLicenseAsync() => Task.CompletedTask;

		protected override Task RemoveLicenseAsync() => Task.CompletedTask;

		protected override Task PurgePreviousInstallAsync() => Task.CompletedTask;

		protected override Task InstallInternalAsync() => Task.CompletedTask;

		protected override Task UninstallInternalAsync() => Task.CompletedTask;
	}
}
