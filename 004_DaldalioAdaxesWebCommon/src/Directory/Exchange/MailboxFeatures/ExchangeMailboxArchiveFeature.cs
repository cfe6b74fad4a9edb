using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures {
	/// <summary>
	/// Represents <c>Archive Mailbox</c> features of the user's Exchange 2010/2013 mailbox. If present in mailbox, indicates that user has access
	/// to separate archive mailbox.
	/// </summary>
	public class ExchangeMailboxArchiveFeature : ExchangeMailboxFeature {
		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType {
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.exFeatureArchive; }
		}

		#region Parameters
		/// <summary>
		/// Edited values follow the same pattern: the setter stores the value and marks it for
		/// saving.
		/// </summary>
		private string archiveName;
		private bool archiveNameModificationEnabled;

		/// <summary>
		/// <para>Set/gets archive name</para>
		/// <para>Corresponds to <c>-ArchiveName</c> parameter of Exchange command <c>Set-Mailbox</c></para>
		/// </summary>
		public string ArchiveName {
			get { return archiveName; }
			// Assigning null still sets the flag, so a null name may be sent as a change.
			set {
				this.archiveName = value;
				this.archiveNameModificationEnabled = true;
			}
		}

		/// <summary>
		/// The attribute sits before the XML doc comment; the documentation may not attach to the
		/// property, but the attribute still applies.
		/// </summary>
		[JsonIgnore]
		/// <summary>
		/// Determines if property corresponding to <see cref="ArchiveName"/> has been modified. <see cref="ArchiveName"/> will not be saved unless
		/// <c>ArchiveNameModificationEnabled</c> sets to <c>true</c>
		/// </summary>
		public bool ArchiveNameModificationEnabled {
			get { return this.archiveNameModificationEnabled; }
		}

		/// <summary>
		/// Gets the mailbox-specific setting for the warning quota.
		/// </summary>
		private LargeInteger archiveWarningQuota;
		private bool archiveWarningQuotaModificationEnabled;

		/// <summary>
		/// <para>Sets/gets the warning quota.</para>
		/// <para>Corresponds to <c>-ArchiveWarningQuota</c> parameter of Exchange command <c>Set-Mailbox</c></para>
		/// <para>It designates the amount of data in archive that will cause Exchange to log a warning-level event
		/// and, by default, send a warning message to the user. </para>		
		/// </summary>
		public LargeInteger ArchiveWarningQuota {
			get { return archiveWarningQuota; }
			// Writing back an unchanged quota still marks it for saving.
			set { 
				this.archiveWarningQuota = value; 
				this.archiveWarningQuotaModificationEnabled = true;
			}
		}

		[JsonIgnore]
		/// <summary>
		/// Determines if property corresponding to <see cref="ArchiveWarningQuota"/> has been modified. <see cref="ArchiveWarningQuota"/> will not be saved unless
		/// <c>ArchiveWarningQuotaModificationEnabled</c> sets to <c>true</c>
		/// </summary>
		public bool ArchiveWarningQuotaModificationEnabled {
			get { return this.archiveWarningQuotaModificationEnabled; }
		}

		/// <summary>
		/// Gets the mailbox-specific value of the send/receive quota. 
		/// </summary>
		private LargeInteger archiveQuota;
		private bool archiveQuotaModificationEnabled;

		/// <summary>
		/// <para>Sets/gets value of the send/receive quota. </para>
		/// <para>Corresponds to <c>-ArchiveQuota</c> parameter of Exchange command <c>Set-Mailbox</c></para>
		/// <para>It designates the maximum amount of data in an archive, according to 
		/// back-end store limits. When this amount of data is reached, the user can still receive messages, but cannot send
		/// messages. Can be set in kilobytes.</para>
		/// </summary>
		public LargeInteger ArchiveQuota {
			get { return archiveQuota; }
			set { 
				this.archiveQuota = value; 
				this.archiveQuotaModificationEnabled = true;
			}
		}

		[JsonIgnore]
		/// <summary>
		/// Determines if property corresponding to <see cref="ArchiveQuota"/> has been modified. <see cref="ArchiveQuota"/> will not be saved unless
		/// <c>ArchiveQuotaModificationEnabled</c> sets to <c>true</c>
		/// </summary>
		public bool ArchiveQuotaModificationEnabled {
			get { return this.archiveQuotaModificationEnabled; }
		} 
		#endregion

		/// <summary>
		/// Indicates the <c>state</c> of the archive mailbox. Read-only.
		/// </summary>
		private ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM state;

		/// <summary>
		/// Indicates the <c>state</c> of the archive mailbox. Read-only.
		/// </summary>
		public ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM State {
			get { return state; }
			set { state = value; }
		}

		/// <summary>
		/// Indicated the database where archive mailbox is created. Read-only. Can be <c>null</c> if mailbox's
		/// missing. 
		/// </summary>
		private string databaseName;

		/// <summary>
		/// Indicated the database where archive mailbox is created. Read-only. Can be <c>null</c> if mailbox's
		/// missing. 
		/// </summary>
		public string DatabaseName {
			get { return databaseName; }
			set { databaseName = value; }
		}

		/// <summary>
		/// Indicates size of the archive mailbox.
		/// </summary>
		private LargeInteger size;

		public LargeInteger Size {
			get { return size; }
			set { size = value; }
		}

		/// <summary>
		/// Used only when the feature is being turned on; may be null otherwise.
		/// </summary>
		private ExchangeMailboxArchiveFeatureEnableParameters featureEnableParameters;

		/// <summary>
		/// Parameters for enabling the archive mailbox feature.
		/// </summary>
		public ExchangeMailboxArchiveFeatureEnableParameters FeatureEnableParameters {
			get { return featureEnableParameters; }
			set { featureEnableParameters = value; }
		}
	}

	/// <summary>
	/// Additional parameters of the mailbox feature enable action specific to
	/// <see cref="ExchangeMailboxArchiveFeature">Exchange Archive Mailbox Feature</see>.
	/// </summary>
	public class ExchangeMailboxArchiveFeatureEnableParameters {
		private string database;

		/// <summary>
		/// Database of the archive mailbox.
		/// </summary>
		public string Database {
			get { return database; }
			set { database = value; }
		}
	}
}
