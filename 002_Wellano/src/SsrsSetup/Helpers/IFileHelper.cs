/*
 * File deletion and whole-file text reading and writing behind an interface.
 */
namespace SsrsSetup.Helpers
{
	public interface IFileHelper
	{
		void DeleteFile(string filename);

		string ReadTextFile(string filename);

		void WriteTextFile(string filename, string contents);
	}
}
