using System;
using System.Security.Cryptography;
using System.Text;

namespace GALNOREL.ClientData.Services
{
    /// <summary>
    /// AES encryption of stored passwords. The AES key is the SHA-256 hash of the key argument and
    /// the random IV is written in front of the cipher text, all Base64 encoded.
    /// </summary>
    public static class Encryption
    {
        /// <summary>
        /// Null or empty text comes back as it is, as for an account that has no password yet.
        /// </summary>
        public static string Encrypt(string value, string key)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            using (var aes = CreateAes(key))
            using (var encryptor = aes.CreateEncryptor())
            {
                var plain = Encoding.UTF8.GetBytes(value);
                var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                var result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        public static string Decrypt(string value, string key)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var data = Convert.FromBase64String(value);
            using (var aes = CreateAes(key))
            {
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
                }
            }
        }

        private static Aes CreateAes(string key)
        {
            var aes = Aes.Create();
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            return aes;
        }
    }
}
