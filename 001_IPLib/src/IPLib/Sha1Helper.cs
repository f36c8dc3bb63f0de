/*
 * Returns the SHA-1 digest of a file or a byte array as 40 lowercase hex characters, or an empty
 * string when the file does not exist or hashing throws.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace IPLib
{
    class Sha1Helper
    {
        public static string FileSha1(string path)
        {
            if (!File.Exists(path))
            {
                return "";
            }

            // FileShare.ReadWrite lets the file be hashed while another process has it open for
            // writing.
            try
            {
                using FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
                byte[] retVal = sha1.ComputeHash(file);
                file.Close();

                StringBuilder sc = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // "x2" formats each of the 20 digest bytes as two lowercase hex digits.
                    sc.Append(retVal[i].ToString("x2"));
                }
                return sc.ToString();
            }
            catch 
            { 
                return "";
            }
        }

        public static string BuffSha1(byte[] buff)
        {
            try
            {
                // A null buffer makes ComputeHash throw, and the catch turns that into an empty
                // string.
                SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
                byte[] retVal = sha1.ComputeHash(buff);

                StringBuilder sc = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sc.Append(retVal[i].ToString("x2"));
                }
                return sc.ToString();
            }
            catch
            {
                return "";
            }
        }
    }
}
