/*
 * Adds the two settings of mail-enabled people, the external address and the MAPI rich-text
 * format, to the recipient entries. Each is registered with its own converter and is read and
 * written through a typed property keyed by the same constant.
 */
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal class MailEnabledPersonPropertySet : MailRecipientPropertySet
	{
		public const string ExternalEmailAddressName = "ExternalEmailAddress";
		public const string UseMapiRichTextFormatName = "UseMapiRichTextFormat";

		public MailEnabledPersonPropertySet()
		{
			Properties.Add(ExternalEmailAddressName, new PSProperty(ExternalEmailAddressName, StringPSPropertyConverter.Instance));
			Properties.Add(UseMapiRichTextFormatName, new PSProperty(UseMapiRichTextFormatName, UseMapiRichTextFormatTypePSPropertyConverter.Instance));
		}

		public string ExternalEmailAddress
		{
			// Direct cast: null passes through, while a stored value that is not a string throws
			// InvalidCastException.
			get { return (string)Properties[ExternalEmailAddressName].Value; }
			set { Properties[ExternalEmailAddressName].Value = value; }
		}

		public ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM UseMapiRichTextFormat
		{
			get { return Properties[UseMapiRichTextFormatName].GetValueAs<ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM>(ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_USEDEFAULTSETTINGS); }
			set { Properties[UseMapiRichTextFormatName].Value = value; }
		}
	}
}
