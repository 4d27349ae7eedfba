using System;
using System.Security.Cryptography;
using System.Text;

namespace Zenvonex.Utility
{
    public class EncryptDecryptHelper
    {
        /// <summary>AES with a fixed key and IV: the same text always gives the same Base64 result.</summary>
        public static string Encrypt(string text)
        {
            using (Aes aes = Aes.Create())
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(typeof(EncryptDecryptHelper).FullName));
                aes.IV = new byte[16];
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
