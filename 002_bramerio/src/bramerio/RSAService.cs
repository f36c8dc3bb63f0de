/*
 * Encrypts a UTF-8 string with an RSA public key and decrypts it with the matching key pair, both
 * loaded from XML. Each single RSA operation accepts only a bounded input, so both methods cut the
 * data into blocks, process each block and join the outputs. Encryption then Base64-encodes the
 * joined ciphertext, and decryption starts by reversing that encoding.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace bramerio
{
    /// <summary>
    /// Ciphertext from RSAEncrypt is a run of fixed-size blocks, each KeySize/8 bytes long, and
    /// RSADecrypt depends on that layout to split it again.
    /// </summary>
    public static class RSAService
    {
        /// <summary>
        /// rsa加密
        /// </summary>
        /// <param name="data">明文</param>
        /// <returns>密文</returns>
        public static string RSAEncrypt(string data)
        {
            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString("<RSAKeyValue><Modulus>y6ZEr/9KOlXz/aiBpMJmi4uegs179/CtNTK6iv4hmD2B61QtbxC65lelDnezuGkJExREUQyzsMd131r5d+IdAjtirH5zLoftdCG6s/hSzUDj1mGKyJdSvpCs6U+GwxmoBsRg8Ee8ZgWlwBhW37UXIeqL+1rQVyCVtrSIc/lE76M=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");
            //计算每次可加密长度
            int maxLength = rsa.KeySize / 8 - 11;
            // PKCS#1 v1.5 padding takes at least 11 bytes, so each block carries at most KeySize/8
            // − 11 plaintext bytes; with a 2048-bit key that is 256 − 11 = 245.
            byte[] buffer = new byte[maxLength];
            MemoryStream inputStream = new MemoryStream(Encoding.UTF8.GetBytes(data));
            MemoryStream outputStream = new MemoryStream();

            // Only the final read can be short. For example, 300 input bytes at 245 per block give
            // blocks of 245 and 55 bytes, which become two 256-byte cipher blocks. Empty input
            // skips the loop and yields an empty string.
            int length = inputStream.Read(buffer, 0, maxLength);
            while (length > 0)
            {
                // Copying exactly length bytes keeps stale bytes left in the buffer by an earlier,
                // longer read out of a short final block.
                byte[] toEncrypt = new byte[length];
                Array.Copy(buffer, 0, toEncrypt, 0, length);
                // Passing false selects PKCS#1 v1.5 padding, and every output is exactly KeySize/8
                // bytes however short the input is.
                byte[] cryptograph = rsa.Encrypt(toEncrypt, false);
                outputStream.Write(cryptograph, 0, cryptograph.Length);
                length = inputStream.Read(buffer, 0, maxLength);
            }
            inputStream.Close();
            string result = Convert.ToBase64String(outputStream.ToArray(), Base64FormattingOptions.None);
            outputStream.Close();
            // Clear releases the provider's key resources.
            rsa.Clear();
            return result;
        }

        /// <summary>
        /// rsa解密
        /// </summary>
        /// <param name="data">密文</param>
        /// <returns>明文</returns>
        public static string RSADecrypt(string data)
        {
            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString("<RSAKeyValue><Modulus>y6ZEr/9KOlXz/aiBpMJmi4uegs179/CtNTK6iv4hmD2B61QtbxC65lelDnezuGkJExREUQyzsMd131r5d+IdAjtirH5zLoftdCG6s/hSzUDj1mGKyJdSvpCs6U+GwxmoBsRg8Ee8ZgWlwBhW37UXIeqL+1rQVyCVtrSIc/lE76M=</Modulus><Exponent>AQAB</Exponent><P>+iY2t+NV8OKD/iipd8dQtKDIYJxQ2kENEFGzuf3Nh6O8+agmI0b8J1ew1W63lA4UsaLad2vP+4+FIFtu6cnMbQ==</P><Q>0GmiQ4F9EpKB5SpsBp5sfdpBt33m6dTZi16Fzmc8RYPGyxbD3/pe0xDKrfe6MR3t1N+HTrTOltVUONiu9j4CTw==</Q><DP>EJ5tUDY4RXKnFkGZUK3bPMTZyyFXdciQl57188ta1kIYkfWL4xgaNHrs8qESbTGqSkrpfLma7bmRPJ8WdU3E2Q==</DP><DQ>oFe0/ETCaiiHgT1LESiPhaAGkVpu7pXQrRYS0gLA7yZ8KkGgf1CL5cz0cjW2bRV+phk3a4lVq9wCyR2ENnTspw==</DQ><InverseQ>N4OipO8hQkeCJzx9q6eYWkR8gMH+3UBBitNEwYgl2c59y4tglpIe3Qifyn1CpYh+cLCNXK0Z/pOOJl/WdryRcA==</InverseQ><D>MXUTwVpSgJBXTQcbVRQRK1qhCEs3DCPbLMxBGXhWWE63upsa3ZpGiaJHZ5gSgXqgxY1qefSHvyrxqWjCpSa4vF6qFMwDNJ6bUMq/B3G87OVS9invuHxUjm3k4BuQSRwXKblDdBo1d50nJ/yz1z8o7tqwqie99SgzHc8MUEyY1+E=</D></RSAKeyValue>");
            // Decryption blocks use the full modulus size, with no 11-byte allowance, because each
            // ciphertext block is exactly KeySize/8 bytes.
            int maxLength = rsa.KeySize / 8;
            byte[] buffer = new byte[maxLength];
            // Input that is not valid Base64 throws FormatException, and a trailing block of the
            // wrong size makes Decrypt throw CryptographicException.
            MemoryStream inputStream = new MemoryStream(Convert.FromBase64String(data));
            MemoryStream outputStream = new MemoryStream();
            int length = inputStream.Read(buffer, 0, maxLength);
            while (length > 0)
            {
                byte[] toDecrypt = new byte[length];
                Array.Copy(buffer, 0, toDecrypt, 0, length);
                byte[] cryptograph = rsa.Decrypt(toDecrypt, false);
                outputStream.Write(cryptograph, 0, cryptograph.Length);
                length = inputStream.Read(buffer, 0, maxLength);
            }
            inputStream.Close();
            // The blocks are joined before UTF-8 decoding, so a multi-byte character that was
            // split across two encryption blocks comes back intact.
            string result = Encoding.UTF8.GetString(outputStream.ToArray());
            outputStream.Close();
            rsa.Clear();
            return result;
        }
    }
}
