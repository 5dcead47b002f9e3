/*
 * A pooled holder of a reusable StringBuilder. Prepare creates the builder only once, ResetElement
 * clears it, and Pool returns both the holder and its builder, which is handed back through Free
 * or a using block's Dispose.
 */
using System.Text;

namespace Rentetor.Tools
{
	public class PoolableStringBuilder : IPoolable, IPoolable<StringBuilder>, System.IDisposable
	{
		public StringBuilder Builder { get; private set; }

		public StringBuilder GetElement() => Builder;

		public void Prepare() => Builder = Builder ?? new StringBuilder();

		public void ResetElement() => Builder.Clear();

		public void Free() => StaticPooler<PoolableStringBuilder>.Free(this);

		public void Dispose() => Free();

		public static PoolableStringBuilder Pool() => Pool(out _);

		public static PoolableStringBuilder Pool(out StringBuilder item)
		{
			var pooled = StaticPooler<PoolableStringBuilder>.Get();
			item = pooled.Builder;
			return pooled;
		}
	}
}
