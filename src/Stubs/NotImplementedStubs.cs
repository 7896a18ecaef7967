/*
 * Holds one helper that throws InvalidOperationException whenever it is called.
 */
using System;

namespace Stubs
{
	sealed class NotImplementedStubs
	{
		internal static void ThrowNotSupported() => throw new InvalidOperationException();
	}
}
