using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Localization
{
	/// <summary>
	/// Represents key/value pairs with which it is possible to overload the localized strings section.
	/// </summary>
	public class TranslationOverrides
	{
		private string language;

		private ResourceItem[] items;

		/// <summary>
		/// Null means visibility is not specified in this request.
		/// </summary>
		private bool? isVisible;

		/// <summary>
		/// Gets or sets language identifier for which to set a phrase. Example: en, tr, ru, de, es. If the language is not specified, then the phrase will be translated into English.
		/// </summary>
		public string Language { get => language; set => language = value; }

		/// <summary>
		/// Gets or sets a collection of resource items to set.
		/// </summary>
		public ResourceItem[] Items { get => items; set => items = value; }

		/// <summary>
		/// Gets or sets a value indicating whether the phrase is shown in the web interface. If this parameter is True, then the phrase is displayed, if False, then the user will see an empty string instead of the phrase. It is clear that in this case the web interface becomes unreadable.
		/// </summary>
		public bool? IsVisible { get => isVisible; set => isVisible = value; }
	}
}
