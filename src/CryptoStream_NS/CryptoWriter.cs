using System.IO;
using System.Security.Cryptography;

namespace CryptoStream_NS
{
    /// <summary>
    /// The class CryptoWriter writes lines of text into a file encrypted with AES.
    /// </summary>
    public class CryptoWriter : StreamWriter
    {
        /// <param name="key">AES key of 32 bytes.</param>
        /// <param name="iv">AES vector of 16 bytes.</param>
        /// <param name="path">File to create or overwrite.</param>
        public CryptoWriter(byte[] key, byte[] iv, string path)
            : base(new CryptoStream(new FileStream(path, FileMode.Create), Aes.Create().CreateEncryptor(key, iv), CryptoStreamMode.Write))
        {
        }
    }
}
