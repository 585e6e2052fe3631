/*
 * AES-CBC wrapper with PKCS7 padding that turns text into Base64 ciphertext and back, and turns
 * every failure into an empty string.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace LicenseOnline_Lib
{
    class AESHelper
    {
        //本地授权文件、离线激活地址和解绑请求使用的固定密钥和偏移量（16位）
        public static string key = "Jx7mQ2vL9pR4tW8z";
        public static string iv = "hN3kB6yF1sD5gC0a";

        //AES-CBC加密，PKCS7填充，返回Base64
        public static string EncodeAES(string text, string key, string iv)
        {
            try
            {
                using (Aes aes = Aes.Create())
                {
                    // The key and IV are taken as raw UTF-8 bytes, so the key string must encode
                    // to 16, 24 or 32 bytes and the IV to 16; any other length throws and yields
                    // "".
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    byte[] data = Encoding.UTF8.GetBytes(text);
                    return Convert.ToBase64String(aes.EncryptCbc(data, Encoding.UTF8.GetBytes(iv), PaddingMode.PKCS7));
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        //AES-CBC解密，无法解密时返回空
        public static string DecodeAES(string cipher, string key, string iv)
        {
            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    byte[] data = Convert.FromBase64String(cipher);
                    // Invalid Base64, or a padding failure such as a wrong key usually causes,
                    // returns "", which looks the same as an empty plaintext.
                    return Encoding.UTF8.GetString(aes.DecryptCbc(data, Encoding.UTF8.GetBytes(iv), PaddingMode.PKCS7));
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
