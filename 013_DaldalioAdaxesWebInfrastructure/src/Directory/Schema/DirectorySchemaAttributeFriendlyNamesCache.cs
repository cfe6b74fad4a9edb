/*
 * Keeps the friendly display names of directory attributes for one language and answers lookups by
 * attribute name and object type. The constructor builds the lookup map once, and the map is never
 * changed after that. A lookup first finds the attribute's entry, then prefers the name specific
 * to the object type and falls back to the generic name. The static overload does the same choice
 * for a single entry without needing an instance.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Schema
{
	public class DirectorySchemaAttributeFriendlyNamesCache
	{
		private readonly string language;
		/// <summary>
		/// Keyed by attribute name, ignoring case. It holds only entries that have both a non-empty
		/// name and a non-empty generic friendly name.
		/// </summary>
		private readonly Dictionary<string, AttributeFriendlyNames> namesMap;


		public DirectorySchemaAttributeFriendlyNamesCache(string language, AttributeFriendlyNames[] friendlyNamesArray)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(language, "language");
			if (friendlyNamesArray == null)
				throw new ArgumentNullException("friendlyNamesArray");
			this.language = language;

			namesMap = CreateMap(friendlyNamesArray);
		}

		public string Language
		{
			get { return language; }
		}

		/// <summary>
		/// Returns null when the attribute is not in the map, which includes entries the
		/// constructor skipped. The object-type choice is made by the static overload below.
		/// </summary>
		public string GetFriendlyName(string attributeName, string objectType)
		{
			AttributeFriendlyNames friendlyNames;
			if (!namesMap.TryGetValue(attributeName, out friendlyNames))
				return null;
			return GetFriendlyName(friendlyNames, objectType);
		}

		private static Dictionary<string, AttributeFriendlyNames> CreateMap(AttributeFriendlyNames[] friendlyNamesArray)
		{
			// Capacity is set to the array length. With OrdinalIgnoreCase, names such as "Mail"
			// and "mail" are the same key.
			Dictionary<string, AttributeFriendlyNames> map = new Dictionary<string, AttributeFriendlyNames>(friendlyNamesArray.Length, StringComparer.OrdinalIgnoreCase);
			foreach (AttributeFriendlyNames friendlyNames in friendlyNamesArray)
			{
				// The first entry for a name wins. Given "cn" and then "CN", only the "cn" entry
				// is kept, because the ContainsKey check skips later entries instead of letting
				// Add throw on the duplicate.
				if (!string.IsNullOrEmpty(friendlyNames.Name)
					&& !string.IsNullOrEmpty(friendlyNames.GenericFriendlyName)
					&& !map.ContainsKey(friendlyNames.Name))
				{
					map.Add(friendlyNames.Name, friendlyNames);
				}
			}
			return map;
		}

		public static string GetFriendlyName(AttributeFriendlyNames friendlyNames, string objectType)
		{
			if (friendlyNames == null)
				throw new ArgumentNullException("friendlyNames");
			string friendlyName;
			// The type-specific table is consulted only for a non-empty object type. A null or
			// empty type goes straight to the generic name.
			if (!string.IsNullOrEmpty(objectType) && friendlyNames.ObjectTypeSpecificNames.TryGetValue(objectType, out friendlyName))
				return friendlyName;
			return friendlyNames.GenericFriendlyName;
		}
	}
}
