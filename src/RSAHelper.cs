/*
 * Converts a Base64 X.509 RSA public key to the .NET XML key form, and decrypts data encrypted
 * with the matching private key by running BouncyCastle's PKCS#1 engine in public-key mode, one
 * block at a time.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

namespace LicenseOnline_Lib
{
    class RSAHelper
    {
        //Java格式（Base64 X.509）公钥转换为.NET的<RSAKeyValue>格式
        public static string JavaPubKey2Net(string publicKey)
        {
            // There is no catch here, so invalid Base64 or a non-RSA key throws to the caller.
            RsaKeyParameters pubKey = (RsaKeyParameters)PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey));
            return "<RSAKeyValue><Modulus>" + Convert.ToBase64String(pubKey.Modulus.ToByteArrayUnsigned())
                + "</Modulus><Exponent>" + Convert.ToBase64String(pubKey.Exponent.ToByteArrayUnsigned())
                + "</Exponent></RSAKeyValue>";
        }

        //公钥解密服务端私钥加密的密文，publicKey为XML格式公钥或保存公钥的conf.key文件路径；失败时返回空
        public static string PubKeyDecrypt(string publicKey, string ciphertext)
        {
            try
            {
                // The argument is treated as a file path only when such a file exists; otherwise
                // it is parsed as XML.
                if (File.Exists(publicKey))
                    publicKey = TxtHelper.Read(publicKey);

                RSAParameters param;
                using (RSA rsa = RSA.Create())
                {
                    rsa.FromXmlString(publicKey);
                    param = rsa.ExportParameters(false);
                }
                IAsymmetricBlockCipher engine = new Pkcs1Encoding(new RsaEngine());
                // The modulus and exponent are passed to BouncyCastle, and false in Init selects
                // decryption; BigInteger(1, ...) reads the bytes as an unsigned positive number.
                engine.Init(false, new RsaKeyParameters(false, new BigInteger(1, param.Modulus), new BigInteger(1, param.Exponent)));

                //按密钥长度分段解密
                byte[] data = Convert.FromBase64String(ciphertext);
                // When decrypting, the block size equals the modulus length: with a 1024-bit key
                // it is 128, so 256 bytes of ciphertext are processed as two blocks and their
                // plaintexts are concatenated.
                int blockSize = engine.GetInputBlockSize();
                MemoryStream ms = new MemoryStream();
                for (int offset = 0; offset < data.Length; offset += blockSize)
                {
                    byte[] block = engine.ProcessBlock(data, offset, Math.Min(blockSize, data.Length - offset));
                    ms.Write(block, 0, block.Length);
                }
                return Encoding.UTF8.GetString(ms.ToArray());
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
