using System;

using Newtonsoft.Json;

using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
	/// <summary>
	/// Represents a container for the properties of the Exchange 'Litigation hold' feature.
	/// </summary>
	public class ExchangeMailboxLitigationHoldFeature : ExchangeMailboxFeature
	{
		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD; }
		}


		/// <summary>
		/// StartDate and Owner have no change flags, so edits to them alone are never applied as
		/// changes.
		/// </summary>
		private DateTime? startDate;

		/// <summary>
		/// Gets or sets the litigation hold start date.
		/// </summary>
		/// <value>
		/// A <see cref="Nullable&lt;DateTime&gt;"/> value, specifying the date when the litigation hold should be started
		/// by default.
		/// </value>
		public DateTime? StartDate
		{
			get { return startDate; }
			set { startDate = value; }
		}

		private string owner;

		/// <summary>
		/// Gets or sets the name of the user who is requesting the litigation hold.
		/// </summary>
		/// <value>
		/// A <see langword="string"/> value, specifying the name of the user who is requesting the litigation hold by
		/// default. Could be <see langword="null"/> value.
		/// </value>
		public string Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		private string comment;

		/// <summary>
		/// Gets or sets the notes for the litigation hold.
		/// </summary>
		/// <value>
		/// A <see langword="string"/> value, that represents the comment, but may be <see langword="null"/> value to
		/// specify no comment.
		/// </value>
		public string Comment
		{
			get { return comment; }
			set
			{
				comment = value;
				commentModificationEnabled = true;
			}
		}

		private bool commentModificationEnabled;

		[JsonIgnore]
		public bool CommentModificationEnabled
		{
			get { return commentModificationEnabled; }
		}

		private string url;

		/// <summary>
		/// Gets or sets the web page URL of the legal department.
		/// </summary>
		/// <value>
		/// A <see langword="string"/> value, that represents the default URL of the web page that contains instruction
		/// of the company legal department. If url is <see langword="null"/>, it is not set in the litigation hold.
		/// </value>
		public string Url
		{
			get { return url; }
			set
			{
				url = value;
				urlModificationEnabled = true;
			}
		}

		private bool urlModificationEnabled;

		[JsonIgnore]
		public bool UrlModificationEnabled
		{
			get { return urlModificationEnabled; }
		}


		private ExchangeMailboxLitigationHoldFeatureEnableParameters featureEnableParameters;

		/// <summary>
		/// Gets or sets the parameters to be applied to the feature upon enabling.
		/// </summary>
		/// <value>
		/// An <see cref="ExchangeMailboxLitigationHoldFeatureEnableParameters"/> value, specifying the parameters to be
		/// applied to the feature upon enabling.
		/// </value>
		public ExchangeMailboxLitigationHoldFeatureEnableParameters FeatureEnableParameters
		{
			get { return featureEnableParameters; }
			set { featureEnableParameters = value; }
		}


		/// <summary>
		/// A plain int with no null state, so the flag is the only way to tell an assigned 0 from
		/// an unassigned one.
		/// </summary>
		private int durationDays;

		private bool durationDaysModificationEnabled;

		/// <summary>
		/// Gets or sets the duration of the litigation hold, in days, from the litigation hold date.
		/// </summary>
		/// <value>
		/// An <see langword="int"/> value, that represents the default duration of the litigation hold, in days, from
		/// the litigation hold date.
		/// </value>
		public int DurationDays
		{
			get { return durationDays; }
			set
			{
				durationDays = value;
				durationDaysModificationEnabled = true;
			}
		}

		/// <summary>
		/// Unlike the other flags, this one lacks JsonIgnore. It is serialized as a read-only
		/// property and ignored on input because there is no setter.
		/// </summary>
		public bool DurationDaysModificationEnabled
		{
			get { return durationDaysModificationEnabled; }
		}
	}
}
