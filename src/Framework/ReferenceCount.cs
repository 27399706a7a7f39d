/*
 * An integer counter with ++ and -- operators that converts to true while the count is positive.
 */
namespace Framework
{
	public class ReferenceCount
	{
		public int refCount = 0;

		public void Clear()
		{
			this.refCount = 0;
		}

		public static ReferenceCount operator ++(ReferenceCount a)
		{
			a.refCount++;
			return a;
		}

		public static ReferenceCount operator --(ReferenceCount a)
		{
			// Decrementing at zero leaves the count at zero.
			a.refCount--;

			if(a.refCount < 0)
				a.refCount = 0;

			return a;
		}

		public static implicit operator bool(ReferenceCount a)
		{
			return a.refCount > 0;
		}
	}

}
