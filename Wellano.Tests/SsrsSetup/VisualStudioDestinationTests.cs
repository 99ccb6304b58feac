/*
 * Installs and uninstalls VisualStudioPluginDestination in a temporary folder laid out like a
 * Visual Studio instance. Install must copy four assemblies into the SSRS extension folder and add
 * data and designer extension entries to RSReportDesigner.config. Uninstall must leave only the
 * config file, with no Extension elements in it. The finally block deletes the temporary instance
 * folder even when an assertion fails.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using SsrsSetup.Components;
using Wellano.Setup.Gui;
using Xunit;

namespace Wellano.Tests.SsrsSetup
{
	public class VisualStudioDestinationTests
	{
		[Fact]
		public async Task InstanceFolderGetsFilesAndDesignerConfigAndUninstallRemovesThem()
		{
			string instance = Path.Combine(Path.GetTempPath(), "WellanoTest" + Guid.NewGuid().ToString("N"));
			// The component names its folder with Windows separators; here that is one folder name.
			string ssrs = Path.Combine(instance, @"Common7\IDE\CommonExtensions\Microsoft\SSRS\");
			Directory.CreateDirectory(ssrs);
			try
			{
				string config = Path.Combine(ssrs, "RSReportDesigner.config");
				File.WriteAllText(config, "<Configuration><Extensions><Data /><Designer /></Extensions></Configuration>");
				var destination = new VisualStudioPluginDestination("2022", instance);
				var reporter = new ProgressReporterConsole();

				await destination.InstallAsync(null, reporter);

				Assert.Null(destination.Exception);
				Assert.True(await destination.DetermineIfComponentWasSuccessfullyInstalledAsync());
				foreach (string file in new[] { "XUDataExtension.dll", "Wellano.Common.dll", "Wellano.Distillery.Common.dll", "Wellano.Net.dll" })
					Assert.True(new FileInfo(Path.Combine(ssrs, file)).Length > 0, file);
				var document = new XmlDocument();
				document.LoadXml(File.ReadAllText(config));
				// Only the prefix is compared, so the version and key parts of the type name are
				// not fixed by this test.
				Assert.StartsWith("XUDataExtension.RsConnection, XUDataExtension,",
					document.SelectSingleNode("//Data/Extension[@Name='XUDataExtension']/@Type").Value);
				Assert.StartsWith("XUDataExtension.RsQueryDesigner, XUDataExtension,",
					document.SelectSingleNode("//Designer/Extension[@Name='XUDataExtension']/@Type").Value);

				await destination.UninstallAsync(null, reporter);

				Assert.Null(destination.Exception);
				// The copied assemblies are gone and only the config file is left.
				Assert.Equal(new[] { config }, Directory.GetFiles(ssrs));
				document.LoadXml(File.ReadAllText(config));
				Assert.Null(document.SelectSingleNode("//Extension"));
			}
			finally
			{
				Directory.Delete(instance, true);
			}
		}
	}
}
