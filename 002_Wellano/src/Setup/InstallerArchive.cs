using System;
using System.IO;
using System.Threading.Tasks;
using Wellano.Setup.Gui;
using static System.IO.File;

namespace Wellano.Setup
{
	/// <summary>
	/// Provides a wrapper around the installer archive containing all relevant files.
	/// </summary>
	internal sealed class InstallerArchive
	{
		private readonly Stream stream;
		private readonly TarArchive tarArchive;

		/// <summary>
		/// Initializes a new instance of the <see cref="InstallerArchive" /> class.
		/// </summary>
		/// <param name="stream">The archive stream.</param>
		public InstallerArchive(Stream stream)
		{
			this.stream = stream;
			tarArchive = new TarArchive(this.stream);
		}

		/// <summary>
		/// Extracts the contained files and places them it the corresponding subdirectories of the specified root directory.
		/// </summary>
		/// <param name="state">The installation state.</param>
		/// <param name="progressReporter">The progress reporter.</param>
		/// <returns>A <see cref="Task" /> object, representing the intrinsic behavior of this asynchronous method.</returns>
		public async Task ExtractAsync(SetupState state, ProgressReporter progressReporter)
		{
			// Entries are read sequentially from the same stream, so file data must be consumed
			// here before the next header is read.
			await tarArchive.ReadEntriesAsync(async entry =>
			{
				if (TarArchiveEntryType.Normal == entry.Type)
				{
					// Progress is the fraction of the archive stream consumed, e.g. position 500
					// of 2000 reports 0.25.
					double progress = (double)stream.Position / stream.Length;
					progressReporter.Report("Extracting " + entry.Name + "...", progress);

					string subdirectory = Path.GetDirectoryName(entry.Name);

					if (!String.IsNullOrEmpty(subdirectory))
					{
						Directory.CreateDirectory(GetEntryPath(state.RootInstallationDirectory, subdirectory));
					}

					var file = new byte[entry.Size];

					// ReadAsync may return fewer bytes than requested, so it loops until the whole
					// entry is buffered.
					for (int read = 0; read < entry.Size;)
					{
						int readBytes = await stream.ReadAsync(file, read, entry.Size - read);
						if (readBytes == 0) throw new EndOfStreamException("The archive ends inside " + entry.Name + ".");
						read += readBytes;
					}

					string filename = GetEntryPath(state.RootInstallationDirectory, entry.Name);
					using var outStream = Create(filename);

					await outStream.WriteAsync(file, 0, entry.Size);
				}

				if (TarArchiveEntryType.Directory == entry.Type)
				{
					Directory.CreateDirectory(GetEntryPath(state.RootInstallationDirectory, entry.Name));
				}
			});
		}

		private static string GetEntryPath(string rootDirectory, string entryName)
		{
			// An empty root means the current directory. Trailing separators are trimmed so the
			// prefix test below compares like with like.
			string root = Path.GetFullPath(String.IsNullOrEmpty(rootDirectory) ? "." : rootDirectory)
				.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			string fullPath = Path.GetFullPath(Path.Combine(root + Path.DirectorySeparatorChar, entryName));
			string trimmedPath = fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

			// Rejects entries that resolve outside the root, such as "..\x", while still allowing
			// the root itself as a directory entry. The separator suffix stops "C:\app2" matching
			// root "C:\app".
			if (!String.Equals(trimmedPath, root, StringComparison.OrdinalIgnoreCase)
				&& !fullPath.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidDataException("Archive entry \"" + entryName + "\" lies outside of the installation directory.");
			}

			return fullPath;
		}
	}
}
