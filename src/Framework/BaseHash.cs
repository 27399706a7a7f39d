/*
 * Hashes byte arrays through the HashAlgorithm held in Impl, which subclasses override to choose
 * the algorithm.
 */
using System.Security.Cryptography;

namespace Framework
{
    public class BaseHash
    {
        public virtual HashAlgorithm Impl {
            get; set;
        }

        public virtual byte[] ComputeHash(byte[] data)
        {
            return Impl.ComputeHash(data);
        }
    }
}
