/*
 * A settable pair of a language name and an array of resource items, with no validation.
 */
namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
	public class TranslationOverrides
	{
		private string language;
		private ResourceItem[] items;

		public string Language
		{
			get { return language; }
			set { language = value; }
		}

		public ResourceItem[] Items
		{
			get { return items; }
			set { items = value; }
		}
	}
}
