/*
 * Encrypts and decrypts whole byte arrays in one call through a settable SymmetricAlgorithm. Key
 * and IV write straight through to it, so Impl must be set first.
 */
using System.Security.Cryptography;

namespace Framework
{
	public class BaseCrypt
	{
	    public virtual SymmetricAlgorithm Impl {get; set;}

		public byte[] Key{
			set{ this.Impl.Key = value; }
		}

		public byte[] IV{
			set{this.Impl.IV = value;}
		}


		public virtual byte[] Encrypt(byte[] data)
		{
			var transform = this.Impl.CreateEncryptor ();
			// One final-block call processes the whole input, so no partial state carries over
			// between calls.
			byte[] res = transform.TransformFinalBlock (data, 0, data.Length);
			transform.Dispose ();
			return res;
		}

		public virtual byte[] Decrypt(byte[] data)
		{
			var transform = this.Impl.CreateDecryptor ();
			byte[] res = transform.TransformFinalBlock (data, 0, data.Length);
			transform.Dispose ();
			return res;
		}
	}
}
