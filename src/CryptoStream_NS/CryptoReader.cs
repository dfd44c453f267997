using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CryptoStream_NS
{
    /// <summary>
    /// The class CryptoReader reads the lines of a file written by CryptoWriter with the same key and vector.
    /// </summary>
    public class CryptoReader : StreamReader
    {
        private readonly FileStream file;

        /// <param name="key">AES key of 32 bytes.</param>
        /// <param name="iv">AES vector of 16 bytes.</param>
        /// <param name="path">File to read; a missing file throws.</param>
        public CryptoReader(byte[] key, byte[] iv, string path)
            : this(new FileStream(path, FileMode.Open, FileAccess.Read), key, iv)
        {
        }

        private CryptoReader(FileStream file, byte[] key, byte[] iv)
            : base(new CryptoStream(file, Aes.Create().CreateDecryptor(key, iv), CryptoStreamMode.Read), Encoding.UTF8, true, 1024, true)
        {
            this.file = file;
        }

        /// <summary>
        /// Closes the file, also where it was not read to its end, which the decrypting stream's own close refuses.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
                file.Dispose();
        }
    }
}
