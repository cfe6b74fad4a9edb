/*
 * Keeps a process-wide two-way map between names and NetBIOS names, filled by Update and read by
 * the two lookups, which return null for unknown keys; one lock guards both dictionaries, and keys
 * match ignoring case.
 */
namespace Daldalio.Adaxes.Utils
{
	using System;
	using System.Collections.Generic;

	internal static class NetbiosNameResolver
	{
		private static readonly object objectLock = new object();

		private static readonly Dictionary<string, string> netbios2name = new(StringComparer.OrdinalIgnoreCase);
		private static readonly Dictionary<string, string> name2netbios = new (StringComparer.OrdinalIgnoreCase);


		public static void Update(string name, string netbiosName)
		{
			lock (objectLock)
			{
				// Re-mapping a name overwrites its forward entry, but the old reverse entry stays.
				netbios2name[netbiosName] = name;
				name2netbios[name] = netbiosName;
			}
		}

		public static string LookupName(string netbiosName)
		{
			lock (objectLock)
			{
				if (netbios2name.TryGetValue(netbiosName, out var result))
					return result;
				else
					return null;
			}
		}

		public static string LookupNetbiosName(string name)
		{
			lock (objectLock)
			{
				if (name2netbios.TryGetValue(name, out var result))
					return result;
				else
					return null;
			}
		}
	}
}
