/*
 * Encrypts and decrypts strings with TripleDES under a key and IV fixed in code, so text encrypted
 * on one machine decrypts on any other. Encrypt turns UTF-8 bytes into Base64, and Decrypt
 * reverses both steps; callers reach them through ICryption.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace VirtualMachine.CryptionClass
{
    /// <summary>
    /// 可逆加密接口
    /// </summary>
    public interface ICryption
    {
        string Encrypt(string text);

        string Decrypt(string text);
    }

    /// <summary>
    /// 对称加密: TripleDES, 固定密钥, Base64 输出. 同一明文总得到同一密文 (登录按密文比较). 空串 (或只有空白) 读作空串.
    /// </summary>
    public class SymmetricCryption : ICryption
    {
        /// <summary>
        /// The key is 24 ASCII bytes, a three-key (192-bit) TripleDES key, and the IV is 8 bytes,
        /// the TripleDES block size.
        /// </summary>
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("VirtualMachine.Cryption1");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("VMCrypt8");

        public string Encrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            byte[] data = Encoding.UTF8.GetBytes(text);
            // The defaults are CBC mode with PKCS7 padding, so a 5-byte input becomes one 8-byte
            // block, which is 12 Base64 characters.
            using (TripleDES des = TripleDES.Create())
            using (ICryptoTransform transform = des.CreateEncryptor(Key, IV))
            {
                return Convert.ToBase64String(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public string Decrypt(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return "";
            // Text that is not Base64 throws FormatException. Base64 not made by Encrypt usually
            // fails the padding check with CryptographicException. Neither exception is caught.
            byte[] data = Convert.FromBase64String(text);
            using (TripleDES des = TripleDES.Create())
            using (ICryptoTransform transform = des.CreateDecryptor(Key, IV))
            {
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
