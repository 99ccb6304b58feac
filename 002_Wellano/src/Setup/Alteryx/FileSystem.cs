/*
 * Implements IFileSystem directly over Environment and System.IO, so callers can locate standard
 * Windows folders and probe or read files through an interface. Each path property expands its
 * environment variable again on every read. If a variable is not defined,
 * ExpandEnvironmentVariables leaves the %NAME% text unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Wellano.Setup.Alteryx
{
    internal class FileSystem : IFileSystem
    {
        public string ProgramFilesPath => Environment.ExpandEnvironmentVariables("%PROGRAMFILES%");
        public string ProgramFiles86Path => Environment.ExpandEnvironmentVariables("%PROGRAMFILES(X86)%");
        public string ProgramData => Environment.ExpandEnvironmentVariables("%PROGRAMDATA%");
        public string AppDataPath => Environment.ExpandEnvironmentVariables("%APPDATA%");
        public string LocalAppDataPath => Environment.ExpandEnvironmentVariables("%LOCALAPPDATA%");

        public bool ExistsDirectory(string path)
        {
            return Directory.Exists(path);
        }

        public bool ExistsFile(string path)
        {
            return File.Exists(path);
        }

        public string ReadAllText(string fileName)
        {
            return File.ReadAllText(fileName);
        }

        /// <summary>
        /// Yields only the immediate subdirectories of root, lazily, and throws if root does not
        /// exist.
        /// </summary>
        public IEnumerable<string> EnumerateDirectories(string root)
        {
            return Directory.EnumerateDirectories(root);
        }
    }
}
