/*
 * Encrypts and decrypts whole byte arrays with TripleDES in ECB mode under a caller-supplied key,
 * turning any failure into a BusinessException.
 */
using System;
using System.Security.Cryptography;
using cspinterface.Base;

namespace cspinterface
{
	public class DES3
	{
        private static readonly ILog _log = LogManager.GetLogger("DES3");

        /// <summary>
        /// 3DES加密
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static byte[] Encrypt(byte[] data, byte[] key)
		{
			byte[] encrypted = null;
			try
			{
				// Padding is left at the provider default, PKCS7, which matches the explicit
				// setting in Decrypt; ECB uses no IV, so only the key must match.
				using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
				{
					des.Key = key;
					des.Mode = CipherMode.ECB;
					using (ICryptoTransform desEncrypt = des.CreateEncryptor())
					{
						encrypted = desEncrypt.TransformFinalBlock(data, 0, data.Length);
					}
				}
			}
			catch (Exception)
			{
                // Catches everything, including null data or a key that is not 16 or 24 bytes, and
                // does not pass on the original exception.
                throw new BusinessException("01001", "3DES加密异常", "", "");
			}

			return encrypted;
		}

        /// <summary>
        /// 3DES解密
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static byte[] Decrypt(byte[] data, byte[] key)
		{
			byte[] decrypted = null;
			try
			{
				using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
				{
					des.Key = key;
					des.Mode = CipherMode.ECB;
                                          
					des.Padding = PaddingMode.PKCS7;

					using (ICryptoTransform desDecrypt = des.CreateDecryptor())
					{
						decrypted = desDecrypt.TransformFinalBlock(data, 0, data.Length);
					}
				}
			}
			catch (Exception)
			{
                // A wrong key or damaged ciphertext usually fails the PKCS7 padding check and ends
                // up here.
                throw new BusinessException("1002", "3DES解密异常", "", "");
			}

			return decrypted;
		}
	}
}
