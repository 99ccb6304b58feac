/*
 * Builds small tar archives in memory, compresses them in LZMA-alone form and checks how
 * ExtractsFilesComponent and InstallerArchive unpack them. The compressed package and its file
 * list are exposed as entry-assembly resources through RunWithEntryResources. The file list then
 * drives removal. Further tests hand raw tar bytes to InstallerArchive to check that entries stay
 * inside the installation folder and that truncated input ends with an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SharpCompress.Compressors.LZMA;
using Wellano.Setup;
using Wellano.Setup.Dependencies;
using Wellano.Setup.Gui;
using Xunit;

namespace Wellano.Tests.Setup
{
	public class ExtractsFilesComponentTests
	{
		/// <summary>
		/// Each header is 512 bytes with only three fields filled: the name at offset 0, the size
		/// as 11 octal digits at 124 and the type byte at 156. Data is padded to a whole block, and
		/// two zero blocks end the archive. For example, 700 bytes gives size "00000001274" and 324
		/// padding bytes.
		/// </summary>
		private static byte[] Tar(params (string Name, char Type, byte[] Data)[] entries)
		{
			var tar = new MemoryStream();
			foreach (var (name, type, data) in entries)
			{
				var header = new byte[512];
				Encoding.ASCII.GetBytes(name).CopyTo(header, 0);
				Encoding.ASCII.GetBytes(Convert.ToString(data.Length, 8).PadLeft(11, '0')).CopyTo(header, 124);
				header[156] = (byte)type;
				tar.Write(header, 0, header.Length);
				tar.Write(data, 0, data.Length);
				// The outer modulo gives zero padding when the length is already a multiple of
				// 512, including empty data, instead of a full extra block.
				tar.Write(new byte[(512 - data.Length % 512) % 512], 0, (512 - data.Length % 512) % 512);
			}

			tar.Write(new byte[1024], 0, 1024);
			return tar.ToArray();
		}

		/// <summary>
		/// LZMA-alone: the coder properties, the size as 64-bit little endian, the data.
		/// </summary>
		private static byte[] Lzma(byte[] data)
		{
			var compressed = new MemoryStream();
			byte[] properties;
			// compressed is read only after the using block, once disposing the encoder has
			// written out its remaining output.
			using (var lzma = new LzmaStream(new LzmaEncoderProperties(), false, compressed))
			{
				lzma.Write(data, 0, data.Length);
				properties = lzma.Properties;
			}

			return properties.Concat(BitConverter.GetBytes((long)data.Length)).Concat(compressed.ToArray()).ToArray();
		}

		/// <summary>
		/// 700 bytes counting 0 to 255 repeatedly, so the file spans two tar blocks and a wrong
		/// offset shows up in the comparison.
		/// </summary>
		private static readonly byte[] Library = Enumerable.Range(0, 700).Select(i => (byte)i).ToArray();

		[Fact]
		public void TheEmbeddedPackageIsExtractedAndRemovedByItsFileList()
		{
			// The file list includes a blank line, which must be tolerated. Its docs directory
			// entry uses type '5'.
			var resources = new Dictionary<string, byte[]>
			{
				["package.tar.lzma"] = Lzma(Tar(("docs", '5', new byte[0]), ("docs/readme.txt", '0', Encoding.ASCII.GetBytes("hello")), ("lib.dll", '0', Library))),
				["package.files"] = Encoding.UTF8.GetBytes("docs\ndocs/readme.txt\n\nlib.dll\n")
			};

			SetupTestSupport.RunWithEntryResources(resources, () =>
			{
				string root = SetupTestSupport.NewDirectory();
				var state = SetupTestSupport.NewState(root, new List<ProductComponent>(), false);
				var component = new ExtractsFilesComponent("Files", "package.tar.lzma", "package.files", true, false);
				var seen = new List<bool>();
				// Dependencies come after the files on install and before their removal.
				component.Dependencies.Add(new GenericDependency(
					_ => { seen.Add(File.Exists(Path.Combine(root, "lib.dll"))); return Task.CompletedTask; },
					_ => { seen.Add(File.Exists(Path.Combine(root, "lib.dll"))); return Task.CompletedTask; }));

				// The body is a synchronous Action run in another application domain, so the tasks
				// are waited on directly.
				component.InstallAsync(state, new ProgressReporterConsole()).GetAwaiter().GetResult();
				Assert.Equal("hello", File.ReadAllText(Path.Combine(root, "docs", "readme.txt")));
				Assert.Equal(Library, File.ReadAllBytes(Path.Combine(root, "lib.dll")));

				component.UninstallAsync(state, new ProgressReporterConsole()).GetAwaiter().GetResult();
				// Uninstall must remove both files and the docs directory, leaving the root empty.
				Assert.Empty(Directory.GetFileSystemEntries(root));
				Assert.Equal(new[] { true, true }, seen);
				Directory.Delete(root);
			});
		}

		[Fact]
		public async Task AnEntryOutsideTheInstallationFolderIsRejected()
		{
			string parent = SetupTestSupport.NewDirectory();
			string root = Path.Combine(parent, "app");
			var state = SetupTestSupport.NewState(root, new List<ProductComponent>(), false);
			// The entry name climbs one level, which from root points into its parent folder.
			var archive = new InstallerArchive(new MemoryStream(Tar(("../escaped.txt", '0', new byte[] { 1 }))));

			await Assert.ThrowsAsync<InvalidDataException>(() => archive.ExtractAsync(state, new ProgressReporterConsole()));
			Assert.False(File.Exists(Path.Combine(parent, "escaped.txt")));
			Directory.Delete(parent, true);
		}

		[Fact]
		public async Task ATruncatedArchiveFailsInsteadOfHanging()
		{
			string root = SetupTestSupport.NewDirectory();
			var state = SetupTestSupport.NewState(root, new List<ProductComponent>(), false);
			// The archive is 2048 bytes: the header in 0 to 511, the data byte at 512, padding up
			// to 1023 and the zero blocks in 1024 to 2047.
			byte[] tar = Tar(("a.txt", '0', new byte[] { 1 }));
			// Ends inside the file data, inside its padding and inside the closing zero blocks.
			foreach (int length in new[] { 512, 600, 1100 })
			{
				var archive = new InstallerArchive(new MemoryStream(tar, 0, length));
				// Racing against a 10-second delay turns a hang into a failed assertion instead of
				// a stuck test run.
				Task extraction = Task.Run(() => archive.ExtractAsync(state, new ProgressReporterConsole()));
				Assert.Same(extraction, await Task.WhenAny(extraction, Task.Delay(10000)));
				await Assert.ThrowsAsync<EndOfStreamException>(() => extraction);
			}
			Directory.Delete(root, true);
		}
	}
}
