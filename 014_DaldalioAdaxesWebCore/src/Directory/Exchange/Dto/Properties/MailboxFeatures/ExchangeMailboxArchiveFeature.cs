using System;

using Newtonsoft.Json;

using Daldalio.Adaxes.Interop.Adsi.Exchange;

using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
	/// <summary>
	/// Represents properties of the Exchange 'Archive' feature.
	/// </summary>
	public class ExchangeMailboxArchiveFeature : ExchangeMailboxFeature
	{
		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE; }
		}


		/// <summary>
		/// Name and both quotas each carry their own change flag. Only the values a caller assigned
		/// are applied, and the flags have no public setter.
		/// </summary>
		private string archiveName;

		/// <summary>
		/// Gets or sets archive mailbox name.
		/// </summary>
		/// <value>
		/// A <see langword="string"/> value, specifying the archive mailbox name.
		/// </value>
		public string ArchiveName
		{
			get { return archiveName; }
			set
			{
				archiveName = value;
				archiveNameModificationEnabled = true;
			}
		}

		private bool archiveNameModificationEnabled;

		[JsonIgnore]
		public bool ArchiveNameModificationEnabled
		{
			get { return archiveNameModificationEnabled; }
		}

		/// <summary>
		/// Null means no quota. Because the setter raises the flag, assigning null asks for the
		/// quota to be removed, which differs from never assigning it.
		/// </summary>
		private LargeIntegerDto? archiveWarningQuota;

		/// <summary>
		/// Gets or sets archive mailbox warning quota.
		/// </summary>
		/// <value>
		/// A <see cref="Nullable&lt;LargeIntegerDto&gt;"/> value, specifying the archive mailbox warning quota or null
		/// if no quota is specified.
		/// </value>
		public LargeIntegerDto? ArchiveWarningQuota
		{
			get { return archiveWarningQuota; }
			set
			{
				archiveWarningQuota = value;
				archiveWarningQuotaModificationEnabled = true;
			}
		}

		private bool archiveWarningQuotaModificationEnabled;

		[JsonIgnore]
		public bool ArchiveWarningQuotaModificationEnabled
		{
			get { return archiveWarningQuotaModificationEnabled; }
		}

		private LargeIntegerDto? archiveQuota;

		/// <summary>
		/// Gets or sets archive mailbox quota.
		/// </summary>
		/// <value>
		/// A <see cref="Nullable&lt;LargeIntegerDto&gt;"/> value, specifying the archive mailbox quota or
		/// <see langword="null"/> if no quota is specified.
		/// </value>
		public LargeIntegerDto? ArchiveQuota
		{
			get { return archiveQuota; }
			set
			{
				archiveQuota = value;
				archiveQuotaModificationEnabled = true;
			}
		}

		private bool archiveQuotaModificationEnabled;

		[JsonIgnore]
		public bool ArchiveQuotaModificationEnabled
		{
			get { return archiveQuotaModificationEnabled; }
		}

		/// <summary>
		/// Gets or sets archive mailbox state.
		/// </summary>
		/// <value>
		/// An <see cref="ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM"/> value, specifying the archive mailbox state.
		/// </value>
		public ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM State
		{
			get { return state; }
			set { state = value; }
		}

		/// <summary>
		/// Gets or sets archive mailbox database name.
		/// </summary>
		/// <value>
		/// A <see langword="string"/> value, specifying the archive mailbox database name.
		/// </value>
		public string DatabaseName
		{
			get { return databaseName; }
			set { databaseName = value; }
		}

		/// <summary>
		/// Gets or sets archive mailbox size.
		/// </summary>
		/// <value>
		/// A <see cref="Nullable&lt;LargeIntegerDto&gt;"/> value, specifying the archive mailbox size.
		/// </value>
		public LargeIntegerDto? Size
		{
			get { return size; }
			set { size = value; }
		}


		private ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM state;

		private string databaseName;

		private LargeIntegerDto? size;


		/// <summary>
		/// Used when the archive feature is being turned on, as opposed to the separately tracked
		/// per-property edits above.
		/// </summary>
		private ExchangeMailboxArchiveFeatureEnableParameters featureEnableParameters;

		/// <summary>
		/// Gets or sets parameters for archive feature enabling.
		/// </summary>
		/// <value>
		/// An <see cref="ExchangeMailboxArchiveFeatureEnableParameters"/> value, specifying the archive feature
		/// enable parameters.
		/// </value>
		public ExchangeMailboxArchiveFeatureEnableParameters FeatureEnableParameters
		{
			get { return featureEnableParameters; }
			set { featureEnableParameters = value; }
		}
	}
}
