/*
 * Pairs a language value with its translated resource items. Both are fixed at construction, a
 * null item array becomes an empty collection, and the language is stored as given, null included.
 */
using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Common.Configuration.Base;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	[System.Serializable]
	public class WebUITranslation
	{
		private readonly string language;
		private ReadOnlyCollection<KeyStringItem> resourceItems;

		public WebUITranslation(string language, KeyStringItem[] resourceItems)
		{
			this.language = language;
			this.resourceItems = new ReadOnlyCollection<KeyStringItem>(resourceItems ?? new KeyStringItem[0]);
		}

		public string Language
		{
			get
			{
				return this.language;
			}
		}

		public ReadOnlyCollection<KeyStringItem> ResourceItems
		{
			get
			{
				return this.resourceItems;
			}
		}
	}
}
