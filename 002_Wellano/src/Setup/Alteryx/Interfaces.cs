using System;
using System.Collections.Generic;

namespace Wellano.Setup.Alteryx
{
    /// <summary>
    /// The registry as the installation finder reads it.
    /// </summary>
    internal interface IRegistry
    {
        IRegistryKey LocalMachine { get; }

        IRegistryKey CurrentUser { get; }
    }

    internal interface IRegistryKey : IDisposable
    {
        /// <summary>
        /// Opens a subkey for reading, or returns null when it does not exist.
        /// </summary>
        IRegistryKey OpenSubKey(string name);

        string[] GetSubKeyNames();

        object GetValue(string name);
    }

    /// <summary>
    /// The folders and files the installation finder looks at.
    /// </summary>
    internal interface IFileSystem
    {
        string ProgramFilesPath { get; }

        string ProgramFiles86Path { get; }

        string ProgramData { get; }

        string AppDataPath { get; }

        string LocalAppDataPath { get; }

        bool ExistsDirectory(string path);

        bool ExistsFile(string path);

        string ReadAllText(string fileName);

        IEnumerable<string> EnumerateDirectories(string root);
    }
}
