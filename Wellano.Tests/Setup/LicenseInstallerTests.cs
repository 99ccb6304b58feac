/*
 * Checks LicenseInstaller with a bundled license.json supplied as an entry-assembly resource
 * through RunWithEntryResources. Installing writes the bundle under the given license file name
 * beside one .licensehash file, and removal deletes both. Once the license file's content has been
 * changed, a second install leaves it as it is and removal keeps it.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Wellano.Setup;
using Wellano.Setup.Gui;
using Xunit;

namespace Wellano.Tests.Setup
{
	public class LicenseInstallerTests
	{
		private const string Bundled = "{\"licensee\":\"bundled test content\"}";

		private static readonly Dictionary<string, byte[]> Resources =
			new Dictionary<string, byte[]> { ["license.json"] = Encoding.UTF8.GetBytes(Bundled) };

		private static LicenseInstaller NewInstaller(string root) =>
			new LicenseInstaller("wellano.license", new ProgressReporterConsole(), SetupTestSupport.NewState(root, new List<ProductComponent>(), false));

		[Fact]
		public void TheBundledLicenseIsInstalledWhereNoneIsAndRemovedByItsMarker() => SetupTestSupport.RunWithEntryResources(Resources, () =>
		{
			string root = SetupTestSupport.NewDirectory();
			var installer = NewInstaller(root);

			installer.InstallLicenseAsync().GetAwaiter().GetResult();
			Assert.Equal(Bundled, File.ReadAllText(Path.Combine(root, "wellano.license")));
			Assert.Single(Directory.GetFiles(root, "*.licensehash"));

			installer.RemoveLicenseAsync().GetAwaiter().GetResult();
			Assert.Empty(Directory.GetFiles(root));
			Directory.Delete(root);
		});

		[Fact]
		public void ACustomLicenseIsNeitherReplacedNorRemoved() => SetupTestSupport.RunWithEntryResources(Resources, () =>
		{
			string root = SetupTestSupport.NewDirectory();
			string license = Path.Combine(root, "wellano.license");
			var installer = NewInstaller(root);
			installer.InstallLicenseAsync().GetAwaiter().GetResult();
			// Overwritten after the first install, so the file no longer holds the bundled
			// content.
			File.WriteAllText(license, "custom");

			installer.InstallLicenseAsync().GetAwaiter().GetResult();
			Assert.Equal("custom", File.ReadAllText(license));

			installer.RemoveLicenseAsync().GetAwaiter().GetResult();
			// Only the custom license remains; the .licensehash file is removed.
			Assert.Equal(new[] { license }, Directory.GetFiles(root));
			Directory.Delete(root, true);
		});
	}
}
