/*
 * Provides an empty static Initialize hook that the JIT never inlines.
 */
using System.Runtime.CompilerServices;

namespace ProtectionRuntime
{
	internal class RuntimeStub
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
		}
	}
}
