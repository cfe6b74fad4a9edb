/*
 * Keeps one client Version per async execution flow, so a value set in one flow doesn't leak into
 * others.
 */
using System;
using System.Threading;

namespace Daldalio.Adaxes.Remoting
{
	public class ClientVersionHolder
	{
		private static readonly AsyncLocal<Version> value = new AsyncLocal<Version>();

		public static Version Get()
		{
			return value.Value;
		}

		public static void Set(Version version)
		{
			value.Value = version;
		}
	}
}
