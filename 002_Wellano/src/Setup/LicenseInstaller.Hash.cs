using System;
using System.IO;
using System.Security.Cryptography;

namespace Wellano.Setup
{
    internal partial class LicenseInstaller
    {
        /// <summary>
        /// The marker file beside the license: the SHA-256 of the license content with the
        /// extension ".licensehash", in the installation directory.
        /// </summary>
        private string CreateHashFileName(Stream stream)
        {
            using var sha256 = SHA256.Create();
            string hash = BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", string.Empty);

            return Path.Combine(State.RootInstallationDirectory, hash + ".licensehash");
        }
    }
}
