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
			byte[] enStrs = null;
			try
			{
				using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
				{
					des.Key = key;
					des.Mode = CipherMode.ECB;
					using (ICryptoTransform desEncrypt = des.CreateEncryptor())
					{
						byte[] temp = data;
						enStrs = desEncrypt.TransformFinalBlock(temp, 0, temp.Length);
					}
				}
			}
			catch (Exception)
			{
                throw new BusinessException("01001", "3DES加密异常", "", "");
			}

			return enStrs;
		}

        /// <summary>
        /// 3DES解密
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static byte[] Decrypt(byte[] data, byte[] key)
		{
			byte[] deStrs = null;
			try
			{
				using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
				{
					des.Key = key;
					des.Mode = CipherMode.ECB;
                                          
					des.Padding = PaddingMode.PKCS7;

					using (ICryptoTransform desDecrypt = des.CreateDecryptor())
					{
						byte[] temp = data;
						deStrs = desDecrypt.TransformFinalBlock(temp, 0, temp.Length);
					}
				}
			}
			catch (Exception)
			{
                throw new BusinessException("1002", "3DES解密异常", "", "");
			}

			return deStrs;
		}
	}
}
