/*
 * Builds a cipher from a dash-separated name such as "aes-256-cfb", read as algorithm, key size in
 * bits, then mode.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

namespace Framework
{
    public class CryptFactory
    {
        /// <summary>
        /// Index plus one gives the CipherMode value: cbc 1, ecb 2, ofb 3, cfb 4, cts 5.
        /// </summary>
        private static string[] modes = new string[] {
            "cbc" ,
            "ecb",
            "ofb",
            "cfb",
            "cts"
        };

        public static BaseCrypt Create(string name, byte[] key = null, byte[] iv = null)
        {
            string[] ss = name.Split('-');

            BaseCrypt c = null;
            switch (ss[0].ToLower())
            {
                case "aes":
                    c = new AESCrypt();
                    break;
            }
            if (c == null)
            {
                Debug.LogError("crypt type " + name + " not found.");
                return null;
            }
            SymmetricAlgorithm impl = c.Impl;
            if (ss.Length > 1)
            {
                impl.KeySize = int.Parse(ss[1]);
            }
            if (ss.Length > 2)
            {
                // An unknown mode name keeps the constructor's CBC. For "aes-256-cfb" the index is
                // 3, which gives CipherMode 4, CFB.
                int mode = Array.IndexOf(modes, ss[2].ToLower());
                if (mode != -1)
                    impl.Mode = (CipherMode)(mode + 1);
            }
            // Key and IV are set after KeySize because setting KeySize on a SymmetricAlgorithm
            // discards any key it already holds.
            if (key != null)
                c.Key = key;
            if (iv != null)
                c.IV = iv;
            return c;
        }
    }
}
