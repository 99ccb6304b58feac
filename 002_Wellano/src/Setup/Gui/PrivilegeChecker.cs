/*
 * Answers two questions before installing: whether the process runs as an administrator, and
 * whether a folder can be written, tested by creating a throwaway file in it.
 */
using System;
using System.IO;
using System.Security.Principal;

namespace Wellano.Setup.Gui
{
    internal static class PrivilegeChecker
    {
        public static bool IsAdministrator()
        {
            using var identity = WindowsIdentity.GetCurrent();
            return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// A folder that does not exist yet is judged by its nearest existing parent, where it
        /// would be created.
        /// </summary>
        public static bool CheckCanWriteDirectory(string directory)
        {
            try
            {
                var current = new DirectoryInfo(directory);
                // For C:\A\B where only C:\ exists, the loop climbs to C:\ and probes there.
                while (current != null && !current.Exists)
                {
                    current = current.Parent;
                }

                if (current == null)
                {
                    return false;
                }

                // A random name keeps CreateNew from colliding with an existing file.
                string probe = Path.Combine(current.FullName, Guid.NewGuid().ToString("N") + ".tmp");
                // DeleteOnClose removes the probe when the stream is disposed, so nothing is left
                // behind.
                using (new FileStream(probe, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
