/*
 * Holds sign-in page customizations. These are optional HTML for the top and bottom parts of the
 * page, each with its own enable flag, plus switches for help/support links and language
 * selection. The constructor fixes every value, and get-only properties expose them.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	/// <summary>
	/// Sign in page customization settings.
	/// </summary>
	[Serializable]
	public class SignInPageCustomizationSettings
	{
		/// <summary>
		/// These fields are not marked readonly, but only the constructor writes them.
		/// </summary>
		private bool topPartHtmlCustomizationEnabled;
		private string topPartHtml;
		private bool bottomPartHtmlCustomizationEnabled;
		private string bottomPartHtml;
		private bool helpSupportLinksEnabled;
		private bool languageSelectionEnabled;
		
		/// <summary>
		/// The HTML strings are stored as passed, null included; WebUIConfiguration's fallback
		/// passes null HTML with both customizations off and both switches on.
		/// </summary>
		public SignInPageCustomizationSettings( bool topPartHtmlCustomizationEnabled, string topPartHtml, 
			bool bottomPartHtmlCustomizationEnabled, string bottomPartHtml, bool helpSupportLinksEnabled, 
			bool languageSelectionEnabled )
		{
			this.topPartHtmlCustomizationEnabled = topPartHtmlCustomizationEnabled;
			this.topPartHtml = topPartHtml;
			this.bottomPartHtmlCustomizationEnabled = bottomPartHtmlCustomizationEnabled;
			this.bottomPartHtml = bottomPartHtml;
			this.helpSupportLinksEnabled = helpSupportLinksEnabled;
			this.languageSelectionEnabled = languageSelectionEnabled;
		}

		public bool TopPartHtmlCustomizationEnabled
		{
			get { return this.topPartHtmlCustomizationEnabled; }
		}

		public string TopPartHtml
		{
			get { return this.topPartHtml; }
		}

		public bool BottomPartHtmlCustomizationEnabled
		{
			get { return this.bottomPartHtmlCustomizationEnabled; }
		}

		public string BottomPartHtml
		{
			get { return this.bottomPartHtml; }
		}

		public bool HelpSupportLinksEnabled
		{
			get { return this.helpSupportLinksEnabled; }
		}

		public bool LanguageSelectionEnabled
		{
			get { return this.languageSelectionEnabled; }
		}
	}
}
