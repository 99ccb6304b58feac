// Stand-in for the SAP connector library ERPConnect, which is not on this machine: reversible string
// obfuscation (AES in CBC mode with the caller's key and IV, Base64 text).
using System;
using System.Security.Cryptography;
using System.Text;

namespace ERPConnect
{
    public static class Obfuscation
    {
        public static string Obfuscate(string text, Encoding encoding, byte[] key, byte[] iv)
        {
            byte[] plain = encoding.GetBytes(text);
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(key, iv))
            {
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Deobfuscate(string text, Encoding encoding, byte[] key, byte[] iv)
        {
            byte[] cipher = Convert.FromBase64String(text);
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(key, iv))
            {
                return encoding.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
    }
}
