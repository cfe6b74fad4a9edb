/*
 * Extends the shared mail parameters with settings for a mail-enabled group and reports the fixed
 * group value as ParametersType. Each of the four settable properties raises its own
 * ModificationEnabled flag whenever it is assigned. The flags are hidden from JSON, so they record
 * which properties a caller or deserializer set rather than what the values are.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeMailGroupParameters : ExchangeMailParameters
	{
		public override ADM_EXCHANGE_MAILPARAMSTYPE_ENUM ParametersType =>
			ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP;

		private ExchangeConfigurationObjectIdentifier expansionServer                       = default;
		/// <summary>
		/// Starts false, and nothing in the class resets it. Once ExpansionServer is assigned, even
		/// to null, the flag stays true.
		/// </summary>
		private bool expansionServerModificationEnabled = default ;

		/// <summary>
		/// For these bool settings, a false value and an unset value look the same, so the paired
		/// flag is the only way to tell an explicit false from an absent one.
		/// </summary>
		private bool                                  reportToManager                    = default;
		private bool                                  reportToManagerModificationEnabled = default;

		private bool                                  reportToOriginator                 = default;
		private bool                                  reportToOriginatorModificationEnabled = default;

		private bool                                  sendOofMessageToOriginator         = default;
		private bool                                  sendOofMessageToOriginatorModificationEnabled = default;

		public ExchangeConfigurationObjectIdentifier ExpansionServer
		{
			get     => expansionServer;
			set
			{
				expansionServerModificationEnabled = true;
				expansionServer = value;
			}
		}

		[JsonIgnore]
		public bool ExpansionServerModificationEnabled => expansionServerModificationEnabled;

		public bool ReportToManager
		{
			get     => reportToManager;
			set
			{
				reportToManagerModificationEnabled = true;
				reportToManager = value;
			}
		}

		[JsonIgnore]
		public bool ReportToManagerModificationEnabled => reportToManagerModificationEnabled;

		public bool ReportToOriginator
		{
			get     => reportToOriginator;
			set
			{
				reportToOriginatorModificationEnabled = true;
				reportToOriginator = value;
			}
		}

		[JsonIgnore]
		public bool ReportToOriginatorModificationEnabled => reportToOriginatorModificationEnabled;

		public bool SendOofMessageToOriginator
		{
			get     => sendOofMessageToOriginator;
			set
			{
				sendOofMessageToOriginatorModificationEnabled = true;
				sendOofMessageToOriginator = value;
			}
		}

		[JsonIgnore]
		public bool SendOofMessageToOriginatorModificationEnabled => sendOofMessageToOriginatorModificationEnabled;
	}
}
