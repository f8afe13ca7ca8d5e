/*
 * Decrypts Base64 AES text using a key derived from a fixed string. initHelper must run before
 * decryptStringValue so the key field holds that string when the key is derived.
 */
using PasswordManager.Services;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PasswordManager.Services
{
    public class StringHelper
    {
        private static string encryptStringKey = "";

        public static void initHelper()
        {
            encryptStringKey = "{{stringHash}}";
        }

        /// <summary>
        /// Base64-decodes the input, decrypts it through a CryptoStream and reads the result as
        /// UTF-8; malformed Base64 throws FormatException.
        /// </summary>
        public static string decryptStringValue(string stringTextValue)
        {
            using Aes aes = Aes.Create();
            aes.Key = generateKeyFromString(encryptStringKey, aes.KeySize / 8);
            aes.IV = new byte[aes.BlockSize / 8];

            using ICryptoTransform ic = aes.CreateDecryptor(aes.Key, aes.IV);
            using MemoryStream ms = new MemoryStream(Convert.FromBase64String(stringTextValue));
            using CryptoStream cs = new CryptoStream(ms, ic, CryptoStreamMode.Read);
            using StreamReader sr = new StreamReader(cs, Encoding.UTF8);
            return sr.ReadToEnd();
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-256, then resizes the 32-byte hash to length by cutting
        /// or zero-padding it.
        /// </summary>
        static byte[] generateKeyFromString(string stringKeyValue, int length)
        {
            using SHA256 sHA = SHA256.Create();
            byte[] result = sHA.ComputeHash(Encoding.UTF8.GetBytes(stringKeyValue));
            Array.Resize(ref result, length);
            return result;
        }

    }
}
