/*
 * IOException that records an existing path, with its message built by GetMessage and its HResult
 * given by the caller.
 */
namespace Wellano.Common
{
    using System.IO;

    public sealed class FileExistsException : IOException
    {
        public string Path { get; }

        public FileExistsException(string path, int hResult) : base(GetMessage(path), hResult)
        {
            Path = path;
        }

        /// <summary>
        /// Runs before the base constructor, so a null or empty path throws
        /// ArgumentNullOrEmptyException instead.
        /// </summary>
        private static string GetMessage(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                return $"The file '{path}' exists.";
            }
            throw new ArgumentNullOrEmptyException(nameof(path));
        }
    }
}
