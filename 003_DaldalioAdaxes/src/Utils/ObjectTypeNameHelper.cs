using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils
{
	public static class ObjectTypeNameHelper
	{
		/// <summary>
		/// Returns display name for a given object type. 
		/// The following types have custom display names:
		/// organizationalUnit - Organizational Unit
		/// printQueue - printer
		/// volume - shared folder
		/// All other object types return their names unchanged.
		/// </summary>
		public static string GetDisplayName(string objectType)
		{
			// Null and empty are returned as given, since TryGetValue throws on a null key.
			if (String.IsNullOrEmpty(objectType))
			{
				return objectType;
			}

			string displayName;
			if (nameToDisplayName.TryGetValue(objectType, out displayName))
			{
				return displayName;
			}
			else
			{
				// Unknown types pass through unchanged, so callers always get a non-empty name
				// back for non-empty input.
				return objectType;
			}
		}

		/// <summary>
		/// OrdinalIgnoreCase makes "PrintQueue" or "VOLUME" match too; adding two keys that differ
		/// only in case would throw when the type initializer runs.
		/// </summary>
		static Dictionary<string, string> nameToDisplayName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "organizationalUnit", "Organizational Unit" },
			{ "printQueue", "printer" },
			{ "volume", "shared folder" },
		};
	}
}
