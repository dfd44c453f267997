using System.IO;
using System.Security.Cryptography;

namespace CryptoStream_NS
{
    /// <summary>
    /// The class CryptoReader reads the lines of a file written by CryptoWriter with the same key and vector.
    /// </summary>
    public class CryptoReader : StreamReader
    {
        /// <param name="key">AES key of 32 bytes.</param>
        /// <param name="iv">AES vector of 16 bytes.</param>
        /// <param name="path">File to read; a missing file throws.</param>
        public CryptoReader(byte[] key, byte[] iv, string path)
            : base(new CryptoStream(new FileStream(path, FileMode.Open, FileAccess.Read), Aes.Create().CreateDecryptor(key, iv), CryptoStreamMode.Read))
        {
        }
    }
}
