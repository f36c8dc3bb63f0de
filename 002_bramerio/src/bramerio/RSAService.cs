using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace bramerio
{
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
            rsa.FromXmlString("RSA_PUBLIC_KEY_XML_PLACEHOLDER");
            //计算每次可加密长度
            int maxLength = rsa.KeySize / 8 - 11;
            byte[] buffer = new byte[maxLength];
            MemoryStream inputStream = new MemoryStream(Encoding.UTF8.GetBytes(data));
            MemoryStream outputStream = new MemoryStream();

            int length = inputStream.Read(buffer, 0, maxLength);
            while (length > 0)
            {
                byte[] toEncrypt = new byte[length];
                Array.Copy(buffer, 0, toEncrypt, 0, length);
                byte[] cryptograph = rsa.Encrypt(toEncrypt, false);
                outputStream.Write(cryptograph, 0, cryptograph.Length);
                length = inputStream.Read(buffer, 0, maxLength);
            }
            inputStream.Close();
            string result = Convert.ToBase64String(outputStream.ToArray(), Base64FormattingOptions.None);
            outputStream.Close();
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
            rsa.FromXmlString("RSA_PRIVATE_KEY_XML_PLACEHOLDER");
            int maxLength = rsa.KeySize / 8;
            byte[] buffer = new byte[maxLength];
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
            string result = Encoding.UTF8.GetString(outputStream.ToArray());
            outputStream.Close();
            rsa.Clear();
            return result;
        }
    }
}
