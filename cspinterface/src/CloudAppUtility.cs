using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using Lanmeria.TP.DataExport.Common;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;

namespace cspinterface
{
    public static class CloudAppUtility
    {
        /// <summary>
        /// The settings hold this project's own values in the clear, so they are handed on as they are.
        /// </summary>
        public static string Decrypto(string value)
        {
            return value;
        }

        /// <summary>
        /// JSON to a Hashtable: objects as Dictionary&lt;string, object&gt;, arrays as object[].
        /// </summary>
        public static Hashtable Deserialize(string json)
        {
            return new Hashtable((IDictionary)new JavaScriptSerializer().DeserializeObject(json));
        }

        public static string GetMD5(string str)
        {
            return CommonHelper.UserMd5(str);
        }
    }

    public static class JSONParser
    {
        public static dynamic Dynamic(string json)
        {
            return JsonNode.Wrap(new JavaScriptSerializer().DeserializeObject(json));
        }

        private class JsonNode : DynamicObject, IEnumerable
        {
            private readonly Dictionary<string, object> _dic;
            private JsonNode(Dictionary<string, object> dic) { _dic = dic; }

            public static object Wrap(object value)
            {
                if (value is Dictionary<string, object> dic) return new JsonNode(dic);
                if (value is object[] arr) return arr.Select(Wrap).ToList();
                return value;
            }

            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                _dic.TryGetValue(binder.Name, out result);
                result = Wrap(result);
                return true;
            }

            public IEnumerator GetEnumerator() { return _dic.Values.Select(Wrap).GetEnumerator(); }
        }
    }

    public static class RandomBuilder
    {
        public static byte[] BuilderRandomBytes(int length)
        {
            byte[] bytes = new byte[length];
            new RNGCryptoServiceProvider().GetBytes(bytes);
            return bytes;
        }
    }

    /// <summary>
    /// RSA with a bare public key (modulus, exponent), PKCS#1 v1.5 blocks.
    /// </summary>
    public static class RSA
    {
        public static byte[] EncryptByPublicKey(byte[] data, byte[] modulus, byte[] exponent)
        {
            return Process(true, data, modulus, exponent);
        }

        /// <summary>
        /// Opens what the holder of the private half signed (type 1 blocks).
        /// </summary>
        public static byte[] DecryptByPublicKey(byte[] data, byte[] modulus, byte[] exponent)
        {
            return Process(false, data, modulus, exponent);
        }

        private static byte[] Process(bool encrypt, byte[] data, byte[] modulus, byte[] exponent)
        {
            IAsymmetricBlockCipher cipher = new Pkcs1Encoding(new RsaEngine());
            cipher.Init(encrypt, new RsaKeyParameters(false, new BigInteger(1, modulus), new BigInteger(1, exponent)));
            int size = cipher.GetInputBlockSize();
            var output = new List<byte>();
            for (int i = 0; i < data.Length; i += size)
                output.AddRange(cipher.ProcessBlock(data, i, Math.Min(size, data.Length - i)));
            return output.ToArray();
        }
    }
}
