/*
 * Holds one language's resource items as a read-only lookup that ignores case, along with the
 * language code, a LanguageInfo built from it and a built-in flag. Only Language and IsBuiltIn are
 * serialized by Json.NET, since the other two are JsonIgnore.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
	public class Translation
	{
		private readonly string language;
		private readonly ReadOnlyDictionary<string, ResourceItem> items;
		private readonly bool isBuiltIn;
		private readonly LanguageInfo languageInfo;

		public Translation(string language, ICollection<ResourceItem> items, bool isBuiltIn)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(language, "language");
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}

			this.language = language;
			this.languageInfo = new LanguageInfo(language);

			var itemDictionary = new Dictionary<string, ResourceItem>(items.Count, StringComparer.OrdinalIgnoreCase);
			foreach (ResourceItem item in items)
			{
				// Keys differing only in case collide; the first item wins and later duplicates
				// are dropped silently.
				if (!itemDictionary.ContainsKey(item.Key))
				{
					itemDictionary.Add(item.Key, item);
				}
			}
			this.items = new ReadOnlyDictionary<string, ResourceItem>(itemDictionary);

			this.isBuiltIn = isBuiltIn;
		}

		public string Language
		{
			get { return language; }
		}

		[JsonIgnore]
		public LanguageInfo LanguageInfo
		{
			get { return languageInfo; }
		}

		[JsonIgnore]
		public IReadOnlyDictionary<string, ResourceItem> Items
		{
			get { return items; }
		}

		public bool IsBuiltIn
		{
			get { return isBuiltIn; }
		}
	}
}
