/*
 * Adds the settings specific to a mail-enabled contact on top of the shared mail parameters and
 * reports the fixed contact value as ParametersType. Each of its two settable properties has a
 * matching flag, and the setter raises that flag, so a consumer can tell which properties were
 * assigned.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeMailContactParameters : ExchangeMailParameters
	{
		/// <summary>
		/// The base class leaves ParametersType abstract, so each concrete DTO supplies its own
		/// fixed value.
		/// </summary>
		public override ADM_EXCHANGE_MAILPARAMSTYPE_ENUM ParametersType => ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT;

		private ExchangeProxyAddress                      externalEmailAddress               = default;
		private bool                                      externalEmailAddressModificationEnabled = default;

		private ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM useMapiRichTextFormat             = default;
		private bool                                      useMapiRichTextFormatModificationEnabled = default;

		public ExchangeProxyAddress ExternalEmailAddress
		{
			get     => externalEmailAddress;
			set
			{
				externalEmailAddressModificationEnabled = true;
				externalEmailAddress = value;
			}
		}

		/// <summary>
		/// Excluded from JSON, so a client cannot send this flag directly. It becomes true only
		/// through the ExternalEmailAddress setter.
		/// </summary>
		[JsonIgnore]
		public bool ExternalEmailAddressModificationEnabled => externalEmailAddressModificationEnabled;

		public ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM UseMapiRichTextFormat
		{
			get     => useMapiRichTextFormat;
			set
			{
				useMapiRichTextFormatModificationEnabled = true;
				useMapiRichTextFormat = value;
			}
		}

		[JsonIgnore]
		public bool UseMapiRichTextFormatModificationEnabled => useMapiRichTextFormatModificationEnabled;
	}
}
