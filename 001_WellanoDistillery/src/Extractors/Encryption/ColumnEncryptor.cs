using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Wellano.Extractors.Common;

namespace Wellano.Extractors.Encryption
{
    /// <summary>
    /// Encrypts column values with a random AES-256 session key. The session key leaves only encrypted
    /// with the destination's RSA public key (OAEP padding), so only the holder of the private key can
    /// read the values.
    /// </summary>
    public sealed class ColumnEncryptor
    {
        private readonly byte[] sessionKey;

        private ColumnEncryptor(byte[] sessionKey) => this.sessionKey = sessionKey;

        /// <param name="publicKeyXml">The RSA public key in the XML form of RSA.ToXmlString.</param>
        /// <param name="encryptedSessionKey">The new session key, encrypted with the public key.</param>
        public static ColumnEncryptor New(string publicKeyXml, out byte[] encryptedSessionKey)
        {
            var sessionKey = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(sessionKey);
            }

            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKeyXml);
                encryptedSessionKey = rsa.Encrypt(sessionKey, true);
            }
            return new ColumnEncryptor(sessionKey);
        }

        /// <summary>
        /// Base64 of a new random IV followed by the AES-CBC cipher of the value's invariant text in
        /// UTF-8 (byte arrays as they are). Null and DBNull stay as they are.
        /// </summary>
        public object Encrypt(object value)
        {
            if (value == null || value is DBNull)
            {
                return value;
            }

            byte[] plain = value as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
            using (var aes = Aes.Create())
            {
                aes.Key = sessionKey;
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    var ivAndCipher = new byte[aes.IV.Length + cipher.Length];
                    aes.IV.CopyTo(ivAndCipher, 0);
                    cipher.CopyTo(ivAndCipher, aes.IV.Length);
                    return Convert.ToBase64String(ivAndCipher);
                }
            }
        }
    }

    /// <summary>
    /// Gives the values of the columns marked IsEncrypted encrypted; the columns stay as they are.
    /// </summary>
    public sealed class WithEncryptedColumns : IResultTable
    {
        private readonly IList<ResultColumn> columns;
        private readonly ColumnEncryptor columnEncryptor;

        public WithEncryptedColumns(ref IResultTable table, ref IList<ResultColumn> columns, ColumnEncryptor columnEncryptor)
        {
            InnerTable = table;
            this.columns = columns;
            this.columnEncryptor = columnEncryptor;
        }

        public IResultTable InnerTable { get; set; }

        public bool Read() => InnerTable.Read();

        public object GetValue(int columnIndex)
        {
            object value = InnerTable.GetValue(columnIndex);
            return columns[columnIndex].IsEncrypted ? columnEncryptor.Encrypt(value) : value;
        }
    }
}
