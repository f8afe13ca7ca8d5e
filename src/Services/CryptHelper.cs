/*
 * Wraps AES encryption of strings and byte arrays in Task.Run so callers can await it. Each value
 * is encrypted with a key taken from the password hash and stored as IV followed by ciphertext;
 * decryption reads that IV back from the front. Strings pass through UTF-8 and Base64. Null or
 * empty input decrypts to an empty result without touching AES.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace PasswordManager.Services
{
    /// <summary>
    /// Encrypts vault values with AES. The key is the SHA-256 hash of the master password, a new
    /// random IV is stored before each ciphertext, and strings are kept as Base64.
    /// </summary>
    public static class CryptHelper
    {
        public static Task<string> encryptStringAsync(string plainText, string password)
        {
            // Null text encrypts as the empty string, so the result is still 16 IV bytes plus one
            // 16-byte padded block, 44 Base64 characters.
            return Task.Run(() => Convert.ToBase64String(encrypt(Encoding.UTF8.GetBytes(plainText ?? ""), password)));
        }

        /// <summary>
        /// An empty stored value reads as "".
        /// </summary>
        public static Task<string> decryptStringAsync(string cipherText, string password)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(cipherText)) return "";
                return Encoding.UTF8.GetString(decrypt(Convert.FromBase64String(cipherText), password));
            });
        }

        public static Task<byte[]> encryptBytesAsync(byte[]? plainBytes, string password)
        {
            return Task.Run(() => encrypt(plainBytes ?? Array.Empty<byte>(), password));
        }

        public static Task<byte[]> decryptBytesAsync(byte[]? cipherBytes, string password)
        {
            return Task.Run(() =>
            {
                if (cipherBytes == null || cipherBytes.Length == 0) return Array.Empty<byte>();
                return decrypt(cipherBytes, password);
            });
        }

        /// <summary>
        /// False, never an exception, when the password does not decrypt the value.
        /// </summary>
        public static async Task<bool> encryptedStringMatchesAsync(string cipherText, string plainText, string password)
        {
            try
            {
                // Bad Base64 or a padding failure from a wrong password throws, and that becomes
                // false here.
                return plainText == await decryptStringAsync(cipherText, password);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static Task<string> stringToMD5Async(string value)
        {
            return Task.Run(() => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(value ?? ""))).ToLowerInvariant());
        }

        static byte[] encrypt(byte[] plainBytes, string password)
        {
            using Aes aes = Aes.Create();
            // With the default 256-bit key size this asks for 32 bytes, the whole SHA-256 hash.
            aes.Key = keyFromPassword(password, aes.KeySize / 8);
            // A fresh IV on each call, so the same text encrypts differently each time.
            aes.GenerateIV();

            using MemoryStream ms = new MemoryStream();
            // The IV is written first and unencrypted; decrypt takes the first BlockSize/8 bytes,
            // 16 for AES, back as the IV.
            ms.Write(aes.IV, 0, aes.IV.Length);
            // The CryptoStream must be disposed before ms.ToArray, so that its final padded block
            // is written.
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
            {
                cs.Write(plainBytes, 0, plainBytes.Length);
            }
            return ms.ToArray();
        }

        static byte[] decrypt(byte[] cipherBytes, string password)
        {
            using Aes aes = Aes.Create();
            aes.Key = keyFromPassword(password, aes.KeySize / 8);
            int ivLength = aes.BlockSize / 8;
            if (cipherBytes.Length < ivLength) throw new CryptographicException("The encrypted value is too short.");
            aes.IV = cipherBytes[..ivLength];

            using ICryptoTransform decryptor = aes.CreateDecryptor();
            return decryptor.TransformFinalBlock(cipherBytes, ivLength, cipherBytes.Length - ivLength);
        }

        static byte[] keyFromPassword(string password, int length)
        {
            byte[] result = SHA256.HashData(Encoding.UTF8.GetBytes(password ?? ""));
            // Array.Resize cuts the 32-byte hash down, or pads it with zeros, to the key length.
            Array.Resize(ref result, length);
            return result;
        }
    }
}
