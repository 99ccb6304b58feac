/*
 * Locates an Alteryx installation and edits its toolbox settings and plugin files.
 * AlteryxInstallationFinder tries four sources in a fixed order: InstallInfo.xml metadata under
 * AppData and then ProgramData, the SRC registry keys, the uninstall registry keys, and common
 * install directories. A candidate is accepted only if bin\RuntimeData\DefaultSettings.xml exists
 * beneath it. AlteryxInstance.Create loads that DefaultSettings.xml into memory. The group and
 * tool methods change only that in-memory document, so nothing reaches disk until
 * SaveDefaultSettings is called. Plugin ini files and group icons, by contrast, are written
 * straight to disk under the normalized root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Win32;

namespace Wellano.Setup.Alteryx
{
    /// <summary>
    /// Probes one source after another and returns the first directory whose DefaultSettings.xml
    /// exists. That directory may still end in "bin", so callers pass it through AlteryxInstance,
    /// which strips that segment.
    /// </summary>
    internal sealed class AlteryxInstallationFinder
    {
        private readonly IRegistry registry;
        private readonly IFileSystem fileSystem;
        /// <summary>
        /// May be null; Log checks for null, so every probe step can log unconditionally.
        /// </summary>
        private readonly Action<string> logAction;

        public AlteryxInstallationFinder(IRegistry registry, IFileSystem fileSystem, Action<string> logAction)
        {
            this.registry = registry;
            this.fileSystem = fileSystem;
            this.logAction = logAction;
        }

        private void Log(string message)
        {
            logAction?.Invoke(message);
        }

        /// <summary>
        /// Goes through AlteryxInstance.GetDefaultSettingsPath, so a candidate ending in "bin" and
        /// one naming the root both resolve to the same root\bin\RuntimeData\DefaultSettings.xml.
        /// </summary>
        private bool DefaultSettingsFileExists(string path)
        {
            return fileSystem.ExistsFile(AlteryxInstance.GetDefaultSettingsPath(path));
        }

        /// <summary>
        /// Checks the 64-bit InstallDir64 value under Wow6432Node before the 32-bit InstallDir
        /// value. A value is used only when it is a string and its settings file exists; a missing
        /// key gives a null subkey, which the null-conditional turns into a null value.
        /// </summary>
        private bool TryFromLegacyAlteryxRegistryKey(out string path)
        {
            Log(@"Checking HKLM\SOFTWARE\Wow6432Node\SRC\Alteryx\InstallDir64");

            using (var subkey64 = registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\SRC\Alteryx\"))
            {
                var installDir64 = subkey64?.GetValue("InstallDir64");
                // The "is string" test rejects both a missing value and a value stored with a
                // non-string registry type.
                if (installDir64 is string && DefaultSettingsFileExists(installDir64.ToString()))
                {
                    Log($"Alteryx (x64) found at {installDir64}");
                    path = (string)installDir64;
                    return true;
                }
            }

            Log(@"Checking HKLM\SOFTWARE\SRC\Alteryx\InstallDir");

            using (var subkey86 = registry.LocalMachine.OpenSubKey(@"SOFTWARE\SRC\Alteryx\"))
            {
                var installDir = subkey86?.GetValue("InstallDir");
                if (installDir is string && DefaultSettingsFileExists(installDir.ToString()))
                {
                    Log($"Alteryx (x86) found at {installDir}");
                    path = (string)installDir;
                    return true;
                }
            }

            path = string.Empty;
            return false;
        }

        /// <summary>
        /// Searches four uninstall roots in this order: HKLM native, HKCU native, HKLM WOW6432Node,
        /// HKCU WOW6432Node. The first hit wins, and each lookup is delegated to
        /// ReadPathFromUninstallRoot.
        /// </summary>
        private bool TryFromLegacyAlteryxUninstallRegistryKey(out string path)
        {
            Log(@"Checking HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\");
            var registryPath = ReadPathFromUninstallRoot(registry.LocalMachine, false);
            if (registryPath != null)
            {
                path = registryPath;
                return true;
            }

            Log(@"Checking HKCU\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\");
            registryPath = ReadPathFromUninstallRoot(registry.CurrentUser, false);
            if (registryPath != null)
            {
                path = registryPath;
                return true;
            }

            Log(@"Checking HKLM\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\");
            registryPath = ReadPathFromUninstallRoot(registry.LocalMachine, true);
            if (registryPath != null)
            {
                path = registryPath;
                return true;
            }

            Log(@"Checking HKCU\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\");
            registryPath = ReadPathFromUninstallRoot(registry.CurrentUser, true);
            if (registryPath != null)
            {
                path = registryPath;
                return true;
            }

            path = string.Empty;
            return false;
        }

        /// <summary>
        /// Tries "Alteryx\bin" under Program Files, then Program Files (x86), then LocalAppData.
        /// The returned path keeps its trailing "bin", which NormalizeAlteryxPath removes later.
        /// </summary>
        private bool TryFromCommonInstallationLocations(out string path)
        {
            var programFilesPath = Path.Combine(fileSystem.ProgramFilesPath, "Alteryx\\bin");
            Log("Checking " + programFilesPath);
            if (fileSystem.ExistsDirectory(programFilesPath) && DefaultSettingsFileExists(programFilesPath))
            {
                Log("Alteryx found at " + programFilesPath);
                path = programFilesPath;
                return true;
            }

            var programFiles86Path = Path.Combine(fileSystem.ProgramFiles86Path, "Alteryx\\bin");
            Log("Checking " + programFiles86Path);
            if (fileSystem.ExistsDirectory(programFiles86Path) && DefaultSettingsFileExists(programFiles86Path))
            {
                Log("Alteryx found at " + programFiles86Path);
                path = programFiles86Path;
                return true;
            }

            var localAppDataPath = Path.Combine(fileSystem.LocalAppDataPath, "Alteryx\\bin");
            Log("Checking " + localAppDataPath);
            if (fileSystem.ExistsDirectory(localAppDataPath) && DefaultSettingsFileExists(localAppDataPath))
            {
                Log("Alteryx found at " + localAppDataPath);
                path = localAppDataPath;
                return true;
            }

            path = string.Empty;
            return false;
        }

        /// <summary>
        /// Prefers InstallDir64 over InstallDir, and each is accepted only if it is non-empty and
        /// its settings file exists. LoadXml throws on malformed XML; this method does not catch
        /// that, and TryParseInstallInfoFromFile does.
        /// </summary>
        private bool TryParseInstallation(string xml, out string path)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xml);

            var installDir64 = TryGetSingleNodeValue("/Settings/InstallDir64");
            if ((installDir64 != null) && !string.IsNullOrEmpty(installDir64) && DefaultSettingsFileExists(installDir64))
            {
                path = installDir64;
                return true;
            }

            var installDir = TryGetSingleNodeValue("/Settings/InstallDir");
            if ((installDir != null) && !string.IsNullOrEmpty(installDir) && DefaultSettingsFileExists(installDir))
            {
                path = installDir;
                return true;
            }

            path = string.Empty;
            return false;

            // ReSharper disable once ImplicitlyCapturedClosure
            string TryGetSingleNodeValue(string query)
            {
                // ReSharper disable once AccessToModifiedClosure
                var nodes = xmlDocument.SelectNodes(query);
                if (nodes == null)
                {
                    return null;
                }

                // Only the first match counts. Its FirstChild is normally the text node, so an
                // element that is empty or starts with a child element yields null.
                var node = nodes.Cast<XmlNode>().FirstOrDefault();
                return node?.FirstChild?.Value;
            }
        }

        /// <summary>
        /// The catch-all turns any read or parse failure into a plain false, so one broken
        /// InstallInfo.xml never stops the search.
        /// </summary>
        private bool TryParseInstallInfoFromFile(string fileName, out string path)
        {
            try
            {
                var xml = fileSystem.ReadAllText(fileName);
                return TryParseInstallation(xml, out path);
            }
            catch
            {
                path = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// AppData is searched before ProgramData; when the first call fails, the second call
        /// overwrites its empty out value.
        /// </summary>
        private bool TryFromAlteryxInstallMetadata(out string path)
        {
            if (TryGetInstallPathFromRoot(fileSystem.AppDataPath, out path))
            {
                return true;
            }

            return TryGetInstallPathFromRoot(fileSystem.ProgramData, out path);
        }

        /// <summary>
        /// Returns null when no source yields a directory with DefaultSettings.xml, so callers must
        /// handle null.
        /// </summary>
        public string Find()
        {
            // Primarily rely on install metadata if present.
            if (TryFromAlteryxInstallMetadata(out var path))
            {
                return path;
            }

            // Also try legacy Alteryx installation
            if (TryFromLegacyAlteryxRegistryKey(out path))
            {
                return path;
            }

            // Also try installation location from registry
            if (TryFromLegacyAlteryxUninstallRegistryKey(out path))
            {
                return path;
            }

            // Also try common installation path
            if (TryFromCommonInstallationLocations(out path))
            {
                return path;
            }

            return null;
        }

        /// <summary>
        /// Scans the uninstall subkeys in the order GetSubKeyNames returns them and picks those
        /// whose names start with "Alteryx". This is an ordinal-insensitive but case-sensitive,
        /// culture-aware StartsWith. The first such subkey whose InstallLocation is a string with
        /// an existing settings file is returned. A missing uninstall key returns null instead of
        /// throwing.
        /// </summary>
        private string ReadPathFromUninstallRoot(IRegistryKey root, bool wow64)
        {
            using (var uninstallKey =
                root.OpenSubKey(wow64
                    ? @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\"
                    : @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\"))
            {
                if (uninstallKey == null)
                {
                    return null;
                }

                var names = uninstallKey.GetSubKeyNames();
                foreach (var name in names)
                {
                    if (name.StartsWith("Alteryx"))
                    {
                        using (var alteryxKey = uninstallKey.OpenSubKey(name))
                        {
                            var location = alteryxKey?.GetValue("InstallLocation");
                            if (location is string && DefaultSettingsFileExists(location.ToString()))
                            {
                                Log($"Alteryx (x64) found at {location}");
                                return (string)location;
                            }
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Walks root\Alteryx\Engine\&lt;subdir&gt;\InstallInfo.xml for each subdirectory in
        /// enumeration order and stops at the first file that parses to a valid install path. A
        /// missing Engine directory simply yields false.
        /// </summary>
        private bool TryGetInstallPathFromRoot(string root, out string installPath)
        {
            var programDataAlteryx = Path.Combine(root, "Alteryx", "Engine");
            if (fileSystem.ExistsDirectory(programDataAlteryx))
            {
                foreach (var directory in fileSystem.EnumerateDirectories(programDataAlteryx))
                {
                    var infoPath = Path.Combine(directory, "InstallInfo.xml");
                    // Reusing programDataAlteryx as the out target does not disturb the loop,
                    // because EnumerateDirectories was already called with the original value.
                    if (fileSystem.ExistsFile(infoPath) && TryParseInstallInfoFromFile(infoPath, out programDataAlteryx))
                    {
                        installPath = programDataAlteryx;
                        return true;
                    }
                }
            }

            installPath = string.Empty;
            return false;
        }
    }

    /// <summary>
    /// Holds one loaded DefaultSettings.xml and the normalized Alteryx root that the ini and icon
    /// methods build their paths from.
    /// </summary>
    internal sealed class AlteryxInstance
    {
        /// <summary>
        /// Always the normalized root, without a trailing "bin", so later paths append "bin" or
        /// "Settings" themselves.
        /// </summary>
        private readonly string rootDirectory;
        private readonly Action<string> logAction;
        private readonly string defaultSettingsPath;
        /// <summary>
        /// Edited in place by the group and tool methods and written back only by
        /// SaveDefaultSettings.
        /// </summary>
        private readonly XmlDocument defaultSettingsDocument;

        private AlteryxInstance(string rootDirectory, string defaultSettingsPath, XmlDocument defaultSettingsDocument, Action<string> logAction)
        {
            this.rootDirectory = rootDirectory;
            this.defaultSettingsPath = defaultSettingsPath;
            this.defaultSettingsDocument = defaultSettingsDocument;
            this.logAction = logAction;
        }

        /// <summary>
        /// Strips a final "bin" segment, compared ordinally and so case-sensitively; "Bin" is left
        /// as it is. For example, C:\Program Files\Alteryx\bin becomes C:\Program Files\Alteryx,
        /// while C:\Program Files\Alteryx is returned unchanged.
        /// </summary>
        public static string NormalizeAlteryxPath(string directory)
        {
            var di = new DirectoryInfo(directory);
            if (di.Name.Equals("bin", StringComparison.Ordinal))
            {
                //this path is possible because the registry gives back the "bin" in the installation directory ...
                return di.Parent.FullName;
            }

            //We assume everything is well
            return directory;
        }

        /// <summary>
        /// Given either C:\X\Alteryx or C:\X\Alteryx\bin, this yields
        /// C:\X\Alteryx\bin\RuntimeData\DefaultSettings.xml.
        /// </summary>
        internal static string GetDefaultSettingsPath(string directory)
        {
            return Path.Combine(NormalizeAlteryxPath(directory), "bin", "RuntimeData", "DefaultSettings.xml");
        }

        /// <summary>
        /// Uses File directly rather than the finder's file-system abstraction.
        /// </summary>
        public static bool TestPath(string directory)
        {
            return File.Exists(GetDefaultSettingsPath(directory));
        }

        /// <summary>
        /// XmlDocument.Load throws when the file is missing or malformed, so a failed Create never
        /// returns a half-built instance.
        /// </summary>
        public static AlteryxInstance Create(string directory, Action<string> logAction)
        {
            var defaultSettingsPath = GetDefaultSettingsPath(directory);

            var defaultSettingsDocument = new XmlDocument();
            defaultSettingsDocument.Load(defaultSettingsPath);

            return new AlteryxInstance(NormalizeAlteryxPath(directory), defaultSettingsPath, defaultSettingsDocument, logAction);
        }

        /// <summary>
        /// Wires the finder to RegistryWrapper and FileSystem instances and returns Find's result,
        /// which may be null.
        /// </summary>
        public static string FindAlteryxInstallLocation(Action<string> logAction = null)
        {
            var finder = new AlteryxInstallationFinder(new RegistryWrapper(), new FileSystem(), logAction);
            return finder.Find();
        }


        /// <summary>
        /// Does nothing but log when a Group with this MergeId already exists, so calling it twice
        /// is harmless. It throws if GroupsV5 is absent.
        /// </summary>
        public void CreateToolGroup(string groupName)
        {
            var existingGroupNode = defaultSettingsDocument.SelectSingleNode($"/AlteryxSettings/ToolBox/GroupsV5/Group[@MergeId='{groupName}']");
            if (existingGroupNode != null)
            {
                logAction?.Invoke($"Group '{groupName}' already exists");
                return;
            }

            var groups = defaultSettingsDocument.SelectSingleNode("/AlteryxSettings/ToolBox/GroupsV5");
            if (groups == null)
            {
                throw new ArgumentException("Failed to find node 'GroupsV5'");
            }

            // Order is the child count taken before the append; with three existing children the
            // new group gets Order "3". ChildNodes counts every child node, not only Group
            // elements.
            var count = groups.ChildNodes.Count;
            var groupNode = defaultSettingsDocument.CreateElement("Group");
            groupNode.SetAttribute("MergeId", groupName);
            groupNode.SetAttribute("Order", count.ToString());

            groups.AppendChild(groupNode);
            logAction?.Invoke($"Created node for group '{groupName}'");
        }

        /// <summary>
        /// Removes every Group whose MergeId matches, including duplicates. A missing GroupsV5 is
        /// only logged, so uninstall steps can run against settings that were never modified.
        /// </summary>
        public void RemoveToolGroup(string groupName)
        {
            var groups = defaultSettingsDocument.SelectSingleNode("/AlteryxSettings/ToolBox/GroupsV5");
            if (groups == null)
            {
                logAction?.Invoke($"Could not find node 'GroupsV5'");
                return;
            }

            var groupsNode = defaultSettingsDocument.SelectNodes($"/AlteryxSettings/ToolBox/GroupsV5/Group[@MergeId='{groupName}']");
            if (groupsNode != null)
            {
                foreach (XmlNode node in groupsNode)
                {
                    groups.RemoveChild(node);
                }
            }

            logAction?.Invoke($"Removed all group nodes for group '{groupName}");
        }

        /// <summary>
        /// Adds a Node shaped like &lt;Node MergeId
        /// Description&gt;&lt;Group/&gt;&lt;Metatag/&gt;&lt;Tooltip&gt;&lt;Description/&gt;&lt;/Tooltip&gt;&lt;/Node&gt;.
        /// It throws if NodesV5 is missing and, unlike CreateToolGroup, returns silently when the
        /// tool's MergeId already exists.
        /// </summary>
        public void CreateToolNode(string groupName, string toolName, string toolDescription, IEnumerable<string> tags, string toolTip)
        {
            var nodes = defaultSettingsDocument.SelectSingleNode("/AlteryxSettings/ToolBox/NodesV5");
            if (nodes == null)
            {
                throw new ArgumentException("Failed to find node 'NodesV5'");
            }

            var existing = defaultSettingsDocument.SelectSingleNode($"/AlteryxSettings/ToolBox/NodesV5/Node[@MergeId='{toolName}']");
            if (existing != null)
            {
                return;
            }

            var node = defaultSettingsDocument.CreateElement("Node");
            node.SetAttribute("MergeId", toolName);
            node.SetAttribute("Description", toolDescription);

            var group = defaultSettingsDocument.CreateElement("Group");
            group.InnerText = groupName;
            node.AppendChild(group);

            // Joins the tags with "|" and no trailing separator; for example ["a","b","c"] becomes
            // "a|b|c", and an empty sequence leaves the Metatag element empty. A null tags
            // argument throws at the foreach.
            var strBuilder = new StringBuilder();
            var wroteFirst = false;
            foreach (var tag in tags)
            {
                if (wroteFirst)
                {
                    strBuilder.Append("|");
                }
                else
                {
                    wroteFirst = true;
                }

                strBuilder.Append(tag);
            }

            var tagNode = defaultSettingsDocument.CreateElement("Metatag");
            tagNode.InnerText = strBuilder.ToString();
            node.AppendChild(tagNode);

            var tooltip = defaultSettingsDocument.CreateElement("Tooltip");
            var tooltipDescription = defaultSettingsDocument.CreateElement("Description");
            tooltipDescription.InnerText = toolTip;
            tooltip.AppendChild(tooltipDescription);
            node.AppendChild(tooltip);

            nodes.AppendChild(node);
        }

        /// <summary>
        /// The XPath finds Group children whose text equals groupName and climbs to their parent
        /// Node, so only tools filed under that group are removed from NodesV5.
        /// </summary>
        public void RemoveAllTools(string groupName)
        {
            var nodes = defaultSettingsDocument.SelectSingleNode("/AlteryxSettings/ToolBox/NodesV5");
            if (nodes == null)
            {
                logAction?.Invoke("Failed to find node 'NodesV5'");
                return;
            }

            var existingNodes = defaultSettingsDocument.SelectNodes($"/AlteryxSettings/ToolBox/NodesV5/Node/Group[text() = '{groupName}']/parent::Node");
            if (existingNodes != null)
            {
                foreach (XmlNode node in existingNodes)
                {
                    nodes.RemoveChild(node);
                }
            }

            logAction?.Invoke($"Removed all tool nodes for group '{groupName}");
        }

        /// <summary>
        /// The read-only flag is cleared so that Save can overwrite the file, then set again
        /// afterwards. If Save throws, the file is left writable.
        /// </summary>
        public void SaveDefaultSettings()
        {
            var fileInfo = new FileInfo(defaultSettingsPath);
            fileInfo.IsReadOnly = false;
            defaultSettingsDocument.Save(defaultSettingsPath);
            fileInfo.IsReadOnly = true;
        }

        /// <summary>
        /// Writes root\Settings\AdditionalPlugins\&lt;fileName&gt;.ini and creates the folder if
        /// needed; an existing file is overwritten. ChangeExtension maps both "MyTool" and
        /// "MyTool.dll" to "MyTool.ini". The x32 and x64 paths both point to the same plugin
        /// directory.
        /// </summary>
        public void CreatePluginIniFile(string pluginRootDirectory, string fileName, string groupName)
        {
            var directory = Path.Combine(rootDirectory, "Settings", "AdditionalPlugins");
            if (!Directory.Exists(directory))
            {
                logAction?.Invoke($@"Creating directory '{directory}'");
                Directory.CreateDirectory(directory);
            }

            var path = Path.Combine(directory, Path.ChangeExtension(fileName, "ini"));

            File.WriteAllLines(path, new[]
            {
                @"[settings]",
                @"x32Path=" + pluginRootDirectory,
                @"x64Path=" + pluginRootDirectory,
                @"toolgroup=" + groupName
            });
            logAction?.Invoke($@"Created file '{path}'");
        }

        /// <summary>
        /// Builds the same path as CreatePluginIniFile. Any exception from the delete is logged
        /// rather than thrown, so uninstall can continue.
        /// </summary>
        public void RemovePluginIniFile(string fileName)
        {
            var path = Path.Combine(Path.Combine(rootDirectory, "Settings", "AdditionalPlugins"), Path.ChangeExtension(fileName, "ini"));
            try
            {
                File.Delete(path);
            }
            catch (Exception ex)
            {
                logAction?.Invoke("Failed to remove plugin ini file: " + ex.Message);
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing icon. The copy starts at the stream's current
        /// position, and the stream is left open for the caller to dispose. Failures, including a
        /// missing categories folder, are logged rather than rethrown.
        /// </summary>
        public async System.Threading.Tasks.Task CopyGroupIconAsync(string destinationFileName, Stream sourceStream)
        {
            var path = Path.Combine(new[] { rootDirectory, @"bin", "RuntimeData", "icons", "categories", Path.ChangeExtension(destinationFileName, "png") });
            try
            {
                using var fs = File.Open(path, FileMode.Create);
                await sourceStream.CopyToAsync(fs);
            }
            catch (Exception ex)
            {
                logAction?.Invoke("Failed to copy group icon: " + ex.Message);
            }
        }

        /// <summary>
        /// Overwrites any existing icon of the same name; as with the async variant, errors are
        /// only logged.
        /// </summary>
        public void CopyGroupIcon(string destinationFileName, string sourceFileName)
        {
            var path = Path.Combine(new[] { rootDirectory, @"bin", "RuntimeData", "icons", "categories", Path.ChangeExtension(destinationFileName, "png") });
            try
            {
                File.Copy(sourceFileName, path, true);
            }
            catch (Exception ex)
            {
                logAction?.Invoke("Failed to copy group icon: " + ex.Message);
            }
        }

        /// <summary>
        /// Targets the same categories\&lt;name&gt;.png path used by both copy methods; errors are
        /// only logged.
        /// </summary>
        public void RemoveGroupIcon(string destinationFileName)
        {
            var path = Path.Combine(new[] { rootDirectory, @"bin", "RuntimeData", "icons", "categories", Path.ChangeExtension(destinationFileName, "png") });
            try
            {
                File.Delete(path);
            }
            catch (Exception ex)
            {
                logAction?.Invoke("Failed to remove group icon: " + ex.Message);
            }
        }
    }

}
