using System.Security.Cryptography;

namespace Framework
{
    public class SHA256Hash: BaseHash
    {
        /// <summary>
        /// The algorithm instance is created lazily on first use and kept for later calls.
        /// </summary>
        private SHA256Managed impl;

        public override HashAlgorithm Impl
        {
            get
            {
                if (impl == null)
                    impl = new SHA256Managed();
                return impl;
            }
        }
    }
}
