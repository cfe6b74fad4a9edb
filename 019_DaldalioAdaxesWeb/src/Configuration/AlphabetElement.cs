/*
 * Maps one configuration entry to a language name and its letters, both required attributes read
 * and written through the base indexer.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	public class AlphabetElement : ConfigurationElement
	{
		[ConfigurationProperty("languageName", IsRequired = true)]
		public string LanguageName
		{
			get { return (string) this["languageName"]; }
			set { this["languageName"] = value; }
		}

		[ConfigurationProperty("letters", IsRequired = true)]
		public string Letters
		{
			get { return (string)this["letters"]; }
			set { this["letters"] = value; }
		}
	}
}
