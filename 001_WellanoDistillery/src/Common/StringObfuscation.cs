namespace Wellano.Distillery.Common {
    using ERPConnect;
    using Wellano.Common;

    /// <summary>
    ///     String obfuscation as is done by ERPConnect (eg. for ABAP Passwords)
    /// </summary>
    public static class StringObfuscation {
        /// <summary>
        ///     Static key of ERPConnect String Obfuscation (placeholder value, 32 bytes).
        /// </summary>
        private static readonly byte[] key = new byte[32];

        /// <summary>
        ///     Static IV of ERPConnect String Obfuscation (placeholder value, 16 bytes).
        /// </summary>
        private static readonly byte[] iv = new byte[16];

        /// <summary>
        ///     Obfuscates a string.
        /// </summary>
        /// <param name="cleartext">
        ///     String to obfuscate.
        /// </param>
        /// <returns>
        ///     The obfuscated string.
        /// </returns>
        public static string Obfuscate(string cleartext) {
            if (null == cleartext) {
                return null; // would not detect <see cref="Source.Password" /> as obfuscated
            }
            return Obfuscation.Obfuscate(cleartext, Wellano.Common.Encoding.Utf8NoPreamble.Instance, key, iv);
        }


        /// <summary>
        ///     Deobfuscates a string.
        /// </summary>
        /// <param name="obfuscatedText">
        ///     String to deobfuscate.
        /// </param>
        /// <returns>
        ///     The cleartext string.
        /// </returns>
        public static string Deobfuscate(string obfuscatedText) {
            return Obfuscation.Deobfuscate(obfuscatedText, Wellano.Common.Encoding.Utf8NoPreamble.Instance, key, iv);
        }
    }
}
