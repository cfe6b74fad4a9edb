/*
 * Holds alphabet entries keyed by LanguageName, so GetAlphabet finds an entry by language and
 * CreateNewElement supplies empty elements for the configuration system to fill.
 */
using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	public class AlphabetElementCollection : ConfigurationElementCollection
	{
		public void Add(AlphabetElement element)
		{
			BaseAdd(element);
		}

		public void Clear()
		{
			BaseClear();
		}

		public AlphabetElement GetAlphabet(string languageName)
		{
			// Returns null when no entry has that language name, as BaseGet does for a missing
			// key.
			return (AlphabetElement) BaseGet(languageName);
		}

		public void Remove(AlphabetElement element)
		{
			// Remove only if the element is found in the collection
			if (BaseIndexOf(element) >= 0)
			{
				BaseRemove(GetElementKey(element));
			}
		}
	
		protected override ConfigurationElement CreateNewElement()
		{
			return new AlphabetElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return ((AlphabetElement) element).LanguageName;
		}
	}
}
