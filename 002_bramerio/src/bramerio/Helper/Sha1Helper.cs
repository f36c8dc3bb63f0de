/*
 * Hashes a file's contents with SHA-1 and returns 40 lowercase hex characters, or an empty string
 * if the file is missing or cannot be read.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace bramerio
{
    public class Sha1Helper
    {
        public static string FileSha1(string path)
        {
            if (!File.Exists(path))
            {
                return "";
            }
            try
            {
                using FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using SHA1CryptoServiceProvider sHA1 = new SHA1CryptoServiceProvider();
                byte[] bytes = sHA1.ComputeHash(fileStream);
                fileStream.Close();
                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Each byte becomes two hex digits; HttpDownload compares the result ignoring
                    // case.
                    stringBuilder.Append(bytes[i].ToString("x2"));
                }
                return stringBuilder.ToString();
            }
            catch
            {
                return "";
            }

        }
    }
}
