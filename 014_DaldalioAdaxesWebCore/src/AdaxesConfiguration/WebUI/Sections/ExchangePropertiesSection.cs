using System;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Represents the "Exchange Properties" WebUI object view section, which displays
	/// the subset of object's MS Exchange properties.
	/// </summary>
	public class ExchangePropertiesSection : DirectoryObjectViewSection
	{

		private readonly bool isEditable;
		private ExchangePropertiesSettingsRecipientType[] recipientTypeSettings;

		/// <summary>
		/// Initializes a new instance of <see cref="ExchangePropertiesSection"/> class.
		/// </summary>
		public ExchangePropertiesSection(string id, string title, string description, bool hiddenByDefault,
			bool isEditable, ExchangePropertiesSettingsRecipientType[] recipientTypeSettings)
			: base(id, title, description, hiddenByDefault)
		{
			// The array is required at construction, but the RecipientTypeSettings setter does not
			// check for null.
			if (recipientTypeSettings == null)
				throw new ArgumentNullException("recipientTypeSettings");

			this.isEditable = isEditable;
			// The caller's array is stored as is and is not copied, so its elements stay
			// changeable even after the section is made read-only.
			this.recipientTypeSettings = recipientTypeSettings;
		}


		/// <summary>
		/// Gets the section type.
		/// </summary>
		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.AdmWUSectTypeExchProps; }
		}

		/// <summary>
		/// Gets a value that indicates if Exchange properties can be modified.
		/// </summary>
		public bool IsEditable
		{
			get { return isEditable; }
		}

		/// <summary>
		/// Gets or sets the Exchange recipient type settings.
		/// </summary>
		public ExchangePropertiesSettingsRecipientType[] RecipientTypeSettings
		{
			get { return recipientTypeSettings; }
			set
			{
				// This is the only setter in the section classes shown that respects MakeReadOnly.
				// Calling it on a frozen section throws InvalidOperationException.
				EnsureNotReadOnly();
				recipientTypeSettings = value;
			}
		}
	}

}
