using System;
using System.Security.Cryptography;
using System.Text;

namespace EncryptionFramework
{
    /// <summary>
    /// The class Encryptor encrypts a text with AES under a key derived from a key text. The same text and key
    /// give the same result on every run and machine, written as hexadecimal digits, so results can be compared,
    /// joined with '-' and used as registry key names.
    /// </summary>
    public class Encryptor
    {
        /// <summary>
        /// Encrypts the text under the empty key.
        /// </summary>
        /// <param name="text">Text to encrypt; null counts as empty.</param>
        /// <returns>Hexadecimal digits of the cipher text.</returns>
        public string encrypt(string text)
        {
            return encrypt(text, null);
        }


        /// <summary>
        /// Encrypts the text under the key.
        /// </summary>
        /// <param name="text">Text to encrypt; null counts as empty.</param>
        /// <param name="key">Key text, hashed with SHA-256 into the AES key; null counts as empty.</param>
        /// <returns>Hexadecimal digits of the cipher text.</returns>
        public string encrypt(string text, string key)
        {
            using (SHA256 sha = SHA256.Create())
            using (Aes aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? ""));
                aes.IV = new byte[16];

                byte[] data = Encoding.UTF8.GetBytes(text ?? "");
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    return BitConverter.ToString(encryptor.TransformFinalBlock(data, 0, data.Length)).Replace("-", "");
            }
        }
    }
}
