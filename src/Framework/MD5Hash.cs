/*
 * Supplies BaseHash with an MD5CryptoServiceProvider that is created on the first Impl access and
 * reused afterwards.
 */
using System.Security.Cryptography;

namespace Framework
{
    public class MD5Hash: BaseHash
    {
        private MD5CryptoServiceProvider impl;

        public override HashAlgorithm Impl
        {
            get
            {
                if (impl == null)
                    impl = new MD5CryptoServiceProvider();
                return impl;
            }
        }
    }
}
