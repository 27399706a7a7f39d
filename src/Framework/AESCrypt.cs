/*
 * Provides BaseCrypt with a RijndaelManaged engine that is created on first access of Impl; the
 * constructor sets it to CBC mode with PKCS7 padding.
 */
using System.Security.Cryptography;
using UnityEngine;

namespace Framework
{
    public class AESCrypt: BaseCrypt
    {
        private RijndaelManaged impl;

        public AESCrypt()
        {
            Impl.Mode = CipherMode.CBC;
            Impl.Padding = PaddingMode.PKCS7;
        }

        public override SymmetricAlgorithm Impl
        {
            get
            {
                if (impl == null)
                    impl = new RijndaelManaged();
                return impl;
            }
        }
    }
}
