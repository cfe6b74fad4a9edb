using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures {
	/// <summary>
	/// Represents <c>Retention Hold</c> features of the user's Exchange 2010/2013 mailbox. When this feature is enabled user's mailbox
	/// won't delete items from mailbox even if deleted by user. Useful for governmental or corporate policies when email
	/// boxes may get inspected. 
	/// </summary>
	public class ExchangeMailboxRetentionHoldFeature : ExchangeMailboxFeature {
		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType {
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.exFeatureRetentionHold; }
		}

		/// <summary>
		/// Null is a valid value; assigning null still marks the date as changed, so it can be sent
		/// as clearing the date.
		/// </summary>
		private DateTime? startDate;
		private bool startDateModificationEnabled;
		private DateTime? endDate;
		private bool endDateModificationEnabled;

		/// <summary>
		/// Retention hold start duration.
		/// </summary>
		[JsonConverter(typeof(IsoDateTimeConverter))]
		public DateTime? StartDate {
			get { return startDate; }
			// StartDate is not checked against EndDate here, so a start later than the end can be
			// stored and marked.
			set {
				this.startDate = value;
				this.startDateModificationEnabled = true;
			}
		}

		/// <summary>
		/// Indicates whether <see cref="StartDate">retention hold start duration</see> has been modified.
		/// </summary>
		[JsonIgnore]
		public bool StartDateModificationEnabled {
			get {
				return startDateModificationEnabled;
			}
		}

		/// <summary>
		/// Retention hold end date.
		/// </summary>
		[JsonConverter(typeof(IsoDateTimeConverter))]
		public DateTime? EndDate {
			get { return endDate; }
			set {
				this.endDate = value;
				this.endDateModificationEnabled = true;
			}
		}

		/// <summary>
		/// Indicates whether <see cref="EndDate">retention hold end date</see> option has been modified.
		/// </summary>
		[JsonIgnore]
		public bool EndDateModificationEnabled {
			get {
				return endDateModificationEnabled;
			}
		}

		private ExchangeMailboxRetentionHoldFeatureEnableParameters featureEnableParameters;

		/// <summary>
		/// Parameters for enabling the retention hold feature.
		/// </summary>
		public ExchangeMailboxRetentionHoldFeatureEnableParameters FeatureEnableParameters {
			get { return featureEnableParameters; }
			set { featureEnableParameters = value; }
		}
	}
	
	/// <summary>
	/// Additional parameters of the mailbox feature enable action specific to
	/// <see cref="ExchangeMailboxRetentionHoldFeature">Exchange Retention Hold Feature</see>.
	/// </summary>
	public class ExchangeMailboxRetentionHoldFeatureEnableParameters {
		/// <summary>
		/// These dates have no change flags and no ISO converter; null means no date was given.
		/// </summary>
		private DateTime? startDate;
		private DateTime? endDate;

		/// <summary>
		/// Retention hold start date.
		/// </summary>
		public DateTime? StartDate {
			get { return startDate; }
			set { startDate = value; }
		}

		/// <summary>
		/// Retention hold end date.
		/// </summary>
		public DateTime? EndDate {
			get { return endDate; }
			set { endDate = value; }
		}

	}
}
