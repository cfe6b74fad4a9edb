/*
 * A section showing Exchange properties. It holds an editable flag and the settings for each
 * recipient type. The settings array can be replaced until the owning view is made read-only.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using System;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
	using Daldalio.Adaxes.Web.Common.Configuration.Exchange;


	[Serializable]
	public class ExchangePropertiesSection :
		DirectoryObjectViewSection
	{
		private readonly bool isEditable;
		private ExchangePropertiesSettingsRecipientType[] recipientTypeSettings;


		public ExchangePropertiesSection(string id, string title, string description, bool hiddenByDefault,
			bool isEditable, ExchangePropertiesSettingsRecipientType[] recipientTypeSettings) :
			base(id, title, description, hiddenByDefault)
		{
			// The array must not be null at construction. The setter does not repeat this check,
			// so a null can still be assigned later.
			if (recipientTypeSettings == null)
				throw new ArgumentNullException("recipientTypeSettings");

			this.isEditable = isEditable;
			this.recipientTypeSettings = recipientTypeSettings;
		}


		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_EXCHANGE_PROPERTIES; }
		}


		public bool IsEditable
		{
			get { return isEditable; }
		}


		public ExchangePropertiesSettingsRecipientType[] RecipientTypeSettings
		{
			get { return recipientTypeSettings; }
			// Throws InvalidOperationException after MakeReadOnly. Only this reference is guarded:
			// the getter returns the same array, so its elements can still be changed.
			set
			{
				EnsureNotReadOnly();
				recipientTypeSettings = value;
			}
		}
	}
}
