using Daldalio.Adaxes.Management.WebInterface.Common;
using ModelsDom = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

namespace Daldalio.Adaxes.Management.WebInterface.SignIn
{
	using System.Xml.Serialization;

	/// <summary>
	/// SignInPageCustomizationSettings settings
	/// </summary>
	[XmlRoot("signInPageCustomizationSettings", Namespace = "http://daldalio.com/adaxes")]
	public class SignInPageCustomization : ConfigurationSettingsContainer
	{
		/// <summary>
		/// Each HTML part is used only when its flag is set. The text is kept even while the flag
		/// is off.
		/// </summary>
		private bool topPartHtmlCustomizationEnabled;
		private string topPartHtml;
		private bool bottomPartHtmlCustomizationEnabled;
		private string bottomPartHtml;

		private bool helpSupportLinksEnabled;
		private bool languageSelectionEnabled;

		/// <summary>
		/// Specifies whether element 'TopPartHtml' must be used instead of the built-in markup.
		/// </summary>
		[XmlAttribute("topPartHtmlCustomizationEnabled")]
		public bool TopPartHtmlCustomizationEnabled
		{
			get { return topPartHtmlCustomizationEnabled; }
			set { topPartHtmlCustomizationEnabled = value; }
		}

		/// <summary>
		/// Gets or sets the html content of the top part of sign-in page.
		/// </summary>
		[XmlElement("topPartHtml", Namespace = "http://daldalio.com/adaxes")]
		public string TopPartHtml
		{
			get { return topPartHtml; }
			set { topPartHtml = value; }
		}

		/// <summary>
		/// Specifies whether element 'BottomPartHtml' must be used instead of the built-in markup.
		/// </summary>
		[XmlAttribute("bottomPartHtmlCustomizationEnabled")]
		public bool BottomPartHtmlCustomizationEnabled
		{
			get { return bottomPartHtmlCustomizationEnabled; }
			set { bottomPartHtmlCustomizationEnabled = value; }
		}

		/// <summary>
		/// Gets or sets the html content of the bottom part of sign-in page.
		/// </summary>
		[XmlElement("bottomPartHtml", Namespace = "http://daldalio.com/adaxes")]
		public string BottomPartHtml
		{
			get { return bottomPartHtml; }
			set { bottomPartHtml = value; }
		}

		/// <summary>
		/// Specifies whether help/support links are enabled and visible on the page.
		/// </summary>
		[XmlAttribute("helpSupportLinksEnabled")]
		public bool HelpSupportLinksEnabled { get => helpSupportLinksEnabled; set => helpSupportLinksEnabled = value; }

		/// <summary>
		/// Specifies whether ability to select language is enabled and visible on the page.
		/// </summary>
		[XmlAttribute("languageSelectionEnabled")]
		public bool LanguageSelectionEnabled { get => languageSelectionEnabled; set => languageSelectionEnabled = value; }

		public ModelsDom.SignInPageCustomizationDto ToDto()
		{
			return new ModelsDom.SignInPageCustomizationDto
			{
				TopPartHtmlEnabled = this.TopPartHtmlCustomizationEnabled,
				TopPartHtml = this.TopPartHtml,
				BottomPartHtmlEnabled = this.BottomPartHtmlCustomizationEnabled,
				BottomPartHtml = this.BottomPartHtml,
				HelpSupportLinksEnabled = this.HelpSupportLinksEnabled,
				LanguageSelectionEnabled = this.LanguageSelectionEnabled,
			};
		}

		/// <summary>
		/// Every field is overwritten, including the HTML parts, which become null when the DTO
		/// leaves them out.
		/// </summary>
		public void FromDto(ModelsDom.SignInPageCustomizationDto dto)
		{
			this.TopPartHtmlCustomizationEnabled = dto.TopPartHtmlEnabled;
			this.TopPartHtml = dto.TopPartHtml;
			this.BottomPartHtmlCustomizationEnabled = dto.BottomPartHtmlEnabled;
			this.BottomPartHtml = dto.BottomPartHtml;
			this.HelpSupportLinksEnabled = dto.HelpSupportLinksEnabled;
			this.LanguageSelectionEnabled = dto.LanguageSelectionEnabled;
		}
	}
}
