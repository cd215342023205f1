/*
 * Holds empty, non-inlined methods, so calling them does nothing.
 */
using System.Runtime.CompilerServices;

namespace NoOpStubs
{
	internal class Sentinel
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Touch()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Sentinel()
		{
		}
	}
}
