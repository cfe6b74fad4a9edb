/*
 * Models the litigation hold mailbox feature with its start date, owner, comment, URL and duration
 * in days. Assigning Comment, Url or DurationDays raises a matching flag, so changed values can be
 * told apart from untouched ones. FeatureEnableParameters is a separate object with its own
 * comment, URL and duration. It is held as a plain property with no flag.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures
{
	using System;
	using Interop.Adsi.Exchange;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;

	/// <summary>
	/// Plain values with no change tracking, unlike the matching properties on the feature class.
	/// </summary>
	public class ExchangeMailboxLitigationHoldFeatureEnableParameters
	{
		private string url;
		private string comment;
		private int durationDays;

		public string Comment
		{
			get { return this.comment; }
			set { this.comment = value; }
		}

		public string Url
		{
			get { return this.url; }
			set { this.url = value; }
		}

		public int DurationDays
		{
			get { return this.durationDays; }
			set { this.durationDays = value; }
		}
	}

	public class ExchangeMailboxLitigationHoldFeature : ExchangeMailboxFeature
	{
		private DateTime startDate;
		private string owner;
		private string comment;
		private bool commentModificationEnabled;
		private string url;
		private bool urlModificationEnabled;
		private int durationDays;
		private bool durationDaysModificationEnabled;
		private ExchangeMailboxLitigationHoldFeatureEnableParameters featureEnableParameters;

		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.MS_EXCH_LITIGATION_HOLD; }
		}

		/// <summary>
		/// IsoDateTimeConverter reads and writes the start date as an ISO 8601 string in JSON.
		/// </summary>
		[JsonConverter(typeof(IsoDateTimeConverter))]
		public DateTime StartDate
		{
			get { return this.startDate; }
			set { this.startDate = value; }
		}

		public string Owner
		{
			get { return this.owner; }
			set { this.owner = value; }
		}

		public string Comment
		{
			get { return this.comment; }
			set
			{
				this.comment = value;
				this.commentModificationEnabled = true;
			}
		}

		/// <summary>
		/// The Comment and Url flags are kept out of JSON by JsonIgnore.
		/// </summary>
		[JsonIgnore]
		public bool CommentModificationEnabled
		{
			get { return this.commentModificationEnabled; }
		}

		public string Url
		{
			get { return this.url; }
			set
			{
				this.url = value;
				this.urlModificationEnabled = true;
			}
		}

		[JsonIgnore]
		public bool UrlModificationEnabled
		{
			get { return this.urlModificationEnabled; }
		}

		public ExchangeMailboxLitigationHoldFeatureEnableParameters FeatureEnableParameters
		{
			get { return this.featureEnableParameters; }
			set { this.featureEnableParameters = value; }
		}

		public int DurationDays
		{
			get { return this.durationDays; }
			set
			{
				this.durationDays = value;
				this.durationDaysModificationEnabled = true;
			}
		}

		/// <summary>
		/// Set only by the DurationDays setter. It has no JsonIgnore attribute, so Json.NET
		/// includes it when serializing.
		/// </summary>
		public bool DurationDaysModificationEnabled
		{
			get { return this.durationDaysModificationEnabled; }
		}
	}
}
