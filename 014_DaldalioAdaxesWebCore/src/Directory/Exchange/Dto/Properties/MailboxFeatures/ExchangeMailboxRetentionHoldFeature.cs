using System;

using Newtonsoft.Json;

using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
	/// <summary>
	/// Represents a container for the properties of the Exchange 'Retention hold' feature.
	/// </summary>
	public class ExchangeMailboxRetentionHoldFeature : ExchangeMailboxFeature
	{
		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD; }
		}


		/// <summary>
		/// Null means no start date. Assigning null still raises the flag and requests that the
		/// date be cleared.
		/// </summary>
		private DateTime? startDate;

		private bool startDateModificationEnabled;

		/// <summary>
		/// Gets or sets the retention hold start date.
		/// </summary>
		/// <value>
		/// A <see cref="Nullable&lt;DateTime&gt;"/> value, specifying the date when the retention hold should be started
		/// or null, if start date isn't set.
		/// </value>
		public DateTime? StartDate
		{
			get { return startDate; }
			set
			{
				startDate = value;
				startDateModificationEnabled = true;
			}
		}

		[JsonIgnore]
		public bool StartDateModificationEnabled
		{
			get { return startDateModificationEnabled; }
		}


		/// <summary>
		/// Tracked independently of StartDate. The code does no check that the end falls after the
		/// start.
		/// </summary>
		private DateTime? endDate;

		private bool endDateModificationEnabled;

		/// <summary>
		/// Gets or sets the retention hold end date.
		/// </summary>
		/// <value>
		/// A <see cref="Nullable&lt;DateTime&gt;"/> value, specifying the date when the retention hold should be ended
		/// or null, if end date isn't set.
		/// </value>
		public DateTime? EndDate
		{
			get { return endDate; }
			set
			{
				endDate = value;
				endDateModificationEnabled = true;
			}
		}

		[JsonIgnore]
		public bool EndDateModificationEnabled
		{
			get { return endDateModificationEnabled; }
		}


		/// <summary>
		/// Applied when the hold is turned on, separate from the date changes tracked above.
		/// </summary>
		private ExchangeMailboxRetentionHoldFeatureEnableParameters featureEnableParameters;

		/// <summary>
		/// Gets or sets the parameters to be applied to the feature upon enabling.
		/// </summary>
		/// <value>
		/// An <see cref="ExchangeMailboxRetentionHoldFeatureEnableParameters"/> value, specifying the parameters to be
		/// applied to the feature upon enabling.
		/// </value>
		public ExchangeMailboxRetentionHoldFeatureEnableParameters FeatureEnableParameters
		{
			get { return featureEnableParameters; }
			set { featureEnableParameters = value; }
		}
	}
}
