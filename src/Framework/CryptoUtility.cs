/*
 * Static helpers wrap Base64 conversion, MD5 and SHA-256 hashing, and one shared cipher. Each hash
 * object is built by a factory on first access and reused afterwards, and the hex variants pass
 * its digest through Common.Bytes2StringHex. Encrypt and Decrypt use the cipher stored by the
 * latest CreateCrypt call, so CreateCrypt must run first.
 */
using System;

namespace Framework
{
    public static class CryptoUtility
    {
        private static MD5Hash md5;
        private static SHA256Hash sha256;
        /// <summary>
        /// Set only by CreateCrypt, and each call replaces it for all later Encrypt and Decrypt
        /// calls.
        /// </summary>
        private static BaseCrypt crypt;


        public static byte[] FromBase64(string base64)
        {
            return System.Convert.FromBase64String(base64);
        }

        public static string ToBase64(byte[] raw)
        {
            return System.Convert.ToBase64String(raw);
        }

        public static MD5Hash MD5Hash
        {
            get
            {
                // The cast fails if the factory returns anything other than an MD5Hash for this
                // name.
                if (md5 == null)
                {
                    md5 = (MD5Hash)HashFactory.Create("md5");
                }
                return md5;
            }
        }

        public static byte[] MD5(byte[] raw)
        {
            return MD5Hash.ComputeHash(raw);
        }

        public static string MD5String(byte[] raw)
        {
            return Common.Bytes2StringHex(MD5(raw));
        }

        public static SHA256Hash SHA256Hash
        {
            get
            {
                if (sha256 == null)
                {
                    sha256 = (SHA256Hash)HashFactory.Create("sha256");
                }
                return sha256;
            }
        }

        public static byte[] SHA256(byte[] raw)
        {
            return SHA256Hash.ComputeHash(raw);
        }

        public static string SHA256String(byte[] raw)
        {
            return Common.Bytes2StringHex(SHA256(raw));
        }

        public static BaseCrypt CreateCrypt(string name, byte[] key = null, byte[] iv = null)
        {
            crypt = CryptFactory.Create(name, key, iv);
            return crypt;
        }

        /// <summary>
        /// Throws NullReferenceException until CreateCrypt has stored a cipher.
        /// </summary>
        public static byte[] Encrypt(byte[] data)
        {
            return crypt.Encrypt(data);
        }

        public static byte[] Decrypt(byte[] data)
        {
            return crypt.Decrypt(data);
        }
    }
}
