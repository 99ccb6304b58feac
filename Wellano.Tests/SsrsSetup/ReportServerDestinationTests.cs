/*
 * Exercises the Report Server plugin destinations against real registry keys and temporary
 * folders. The first test registers a made-up instance under HKEY_LOCAL_MACHINE so
 * ReportServerInstanceDetector finds it. It then installs twice and uninstalls, checking the
 * copied files, the data and designer extension entries in rsreportserver.config and the FullTrust
 * code groups in rssrvpolicy.config. The finally block removes the registry value, the instance
 * key tree and the folder. Writing under HKEY_LOCAL_MACHINE normally needs an elevated process.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.Win32;
using SsrsSetup.Components;
using SsrsSetup.Helpers;
using SsrsSetup.Installers;
using Wellano.Setup.Gui;
using Xunit;

namespace Wellano.Tests.SsrsSetup
{
	public class ReportServerDestinationTests
	{
		private const string SqlServerKey = @"SOFTWARE\Microsoft\Microsoft SQL Server";

		[Fact]
		public async Task DetectedInstanceGetsFilesConfigAndTrustAndUninstallRemovesThem()
		{
			// A fresh GUID keeps the instance name from clashing with any real one and lets
			// .Single pick out exactly this destination.
			string id = "WellanoTest" + Guid.NewGuid().ToString("N");
			string root = Path.Combine(Path.GetTempPath(), id) + Path.DirectorySeparatorChar;
			// The name is listed under Instance Names\RS, and its Setup key's SQLPath points at
			// the temporary root.
			using (var key = Registry.LocalMachine.CreateSubKey(SqlServerKey + @"\Instance Names\RS"))
				key.SetValue(id, id);
			using (var key = Registry.LocalMachine.CreateSubKey($@"{SqlServerKey}\{id}\Setup"))
				key.SetValue("SQLPath", root);
			try
			{
				var destination = ReportServerInstanceDetector.DetectInstancesAndCreateComponents(new RegistryHelper())
					.Single(d => d.Name.Contains(id));
				string instance = destination.Path;
				// The detected path is SQLPath with ReportServer appended and a trailing
				// separator.
				Assert.Equal(Path.Combine(root, "ReportServer") + Path.DirectorySeparatorChar, instance);
				// The component names its bin folder with a Windows separator; here that is one folder name.
				string bin = Path.Combine(instance, @"bin\");
				Directory.CreateDirectory(bin);
				// The file names are appended directly, which relies on the trailing separator on
				// the instance path.
				File.WriteAllText(instance + "rsreportserver.config",
					"<Configuration><Extensions><Data /><Designer /></Extensions></Configuration>");
				File.WriteAllText(instance + "rssrvpolicy.config",
					"<PolicyLevel><CodeGroup class=\"FirstMatchCodeGroup\"><CodeGroup class=\"UnionCodeGroup\" PermissionSetName=\"FullTrust\">" +
					"<IMembershipCondition class=\"UrlMembershipCondition\" Url=\"$CodeGen$/*\" /></CodeGroup></CodeGroup></PolicyLevel>");
				var reporter = new ProgressReporterConsole();
				string[] files = { "XUDataExtension.dll", "Wellano.Common.dll", "Wellano.Net.dll" };

				// Twice: the second install purges the first, so no entry is doubled.
				for (int i = 0; i < 2; i++)
				{
					await destination.InstallAsync(null, reporter);
					// InstallAsync reports failure through the Exception property instead of
					// throwing, so each run is checked explicitly.
					Assert.Null(destination.Exception);
				}
				Assert.True(await destination.DetermineIfComponentWasSuccessfullyInstalledAsync());
				foreach (string file in files)
					Assert.True(new FileInfo(Path.Combine(bin, file)).Length > 0, file);
				var config = Load(instance + "rsreportserver.config");
				Assert.Equal("XUDataExtension.RsConnection, XUDataExtension, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
					config.SelectSingleNode("//Data/Extension[@Name='XUDataExtension']/@Type").Value);
				Assert.Equal("XUDataExtension.RsQueryDesigner, XUDataExtension, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
					config.SelectSingleNode("//Designer/Extension[@Name='XUDataExtension']/@Type").Value);
				// Exactly two Extension elements after two installs shows that nothing was
				// doubled.
				Assert.Equal(2, config.SelectNodes("//Extension").Count);
				// The trusted URLs must match the copied files in order, with the $CodeGen$ group
				// left out by TrustedUrls.
				Assert.Equal(files.Select(f => Path.Combine(bin, f)), TrustedUrls(instance));

				await destination.UninstallAsync(null, reporter);

				Assert.Null(destination.Exception);
				Assert.Empty(Directory.GetFiles(bin));
				Assert.Equal(0, Load(instance + "rsreportserver.config").SelectNodes("//Extension").Count);
				Assert.Empty(TrustedUrls(instance));
			}
			finally
			{
				// Opened writable, because deleting a value needs write access.
				using (var key = Registry.LocalMachine.OpenSubKey(SqlServerKey + @"\Instance Names\RS", true))
					key.DeleteValue(id);
				Registry.LocalMachine.DeleteSubKeyTree($@"{SqlServerKey}\{id}");
				Directory.Delete(root, true);
			}
		}

		[Fact]
		public async Task PolicyFileWithoutCodeGenGroupFailsTheInstall()
		{
			string instance = Path.Combine(Path.GetTempPath(), "WellanoTest" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(Path.Combine(instance, @"bin\"));
			try
			{
				File.WriteAllText(instance + "rsreportserver.config", "<Configuration><Extensions><Data /></Extensions></Configuration>");
				// The policy has a FirstMatchCodeGroup but no group carrying the $CodeGen$ URL.
				File.WriteAllText(instance + "rssrvpolicy.config", "<PolicyLevel><CodeGroup class=\"FirstMatchCodeGroup\" /></PolicyLevel>");
				// Built directly from the folder, with no registry detection.
				var destination = new PowerBiReportServerPluginDestination(instance, "x");

				await destination.InstallAsync(null, new ProgressReporterConsole());

				// The InvalidOperationException is stored on the destination, and the success
				// check then reports false.
				Assert.IsType<InvalidOperationException>(destination.Exception);
				Assert.False(await destination.DetermineIfComponentWasSuccessfullyInstalledAsync());
			}
			finally
			{
				Directory.Delete(instance, true);
			}
		}

		private static XmlDocument Load(string filename)
		{
			var document = new XmlDocument();
			document.Load(filename);
			return document;
		}

		/// <summary>
		/// Collects the URLs of all FullTrust membership conditions in document order, leaving out
		/// the $CodeGen$ entry.
		/// </summary>
		private static string[] TrustedUrls(string instance) =>
			Load(instance + "rssrvpolicy.config").SelectNodes("//CodeGroup[@PermissionSetName='FullTrust']/IMembershipCondition/@Url")
				.Cast<XmlNode>().Select(n => n.Value).Where(url => url != "$CodeGen$/*").ToArray();
	}
}
