/*
 * Thin file-system wrapper that reads and writes whole text files, and deletes a file only when it
 * exists, so a missing file is no error.
 */
using System.IO;

namespace SsrsSetup.Helpers
{
	public class FileHelper : IFileHelper
	{
		public void DeleteFile(string filename)
		{
			if (File.Exists(filename))
			{
				File.Delete(filename);
			}
		}

		public string ReadTextFile(string filename)
		{
			return File.ReadAllText(filename);
		}

		public void WriteTextFile(string filename, string contents)
		{
			File.WriteAllText(filename, contents);
		}
	}
}
