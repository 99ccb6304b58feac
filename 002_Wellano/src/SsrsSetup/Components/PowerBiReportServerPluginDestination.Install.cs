using SsrsSetup.Helpers;
using Wellano.Setup.Components;

namespace SsrsSetup.Components
{
    internal sealed partial class PowerBiReportServerPluginDestination : PluginDestinationComponent
    {
        private string FullAssemblyPath => System.IO.Path.Combine(extensionPath, extension.Filename);

        /// <summary>
        /// Copies the files that DeleteAssembliesAndRemoveFromReportServerConfig deletes, registers the
        /// extension in rsreportserver.config and grants those files trust in rssrvpolicy.config.
        /// </summary>
        private void CopyAssembliesAndAddToConfigurationFiles()
        {
            CopyDll(extension.Filename, FullAssemblyPath);
            CopyDll("Wellano.Common.dll", WellanoCommonDll);
            CopyDll("Wellano.Net.dll", WellanoNetDll);

            new DataExtensionConfigurator(fileSystem, rsReportServerConfig).AddDataExtension(extension);

            new ReportServerPolicyConfigurator(fileSystem, rsSrvPolicyConfig, new[] { FullAssemblyPath, WellanoCommonDll, WellanoNetDll }).AddDataExtension();
        }
    }
}
