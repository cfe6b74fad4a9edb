/*
 * Holds the state of one mailbox export request as get/set properties, exposed through
 * IAdmExportExchangeMailboxRequestInfo and IExchangeMailboxRequestInfo. The constructor fixes the
 * two capability flags, which have no setters. Every other value is written by whoever fills the
 * object and read back as stored. The exception is the five timestamps, which pass through
 * DateTimeValueExchangeParameter.ConvertToInternal on set and ConvertFromInternal on get. No
 * setter checks or updates any other field, so the properties can be filled in any order.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// A COM-visible implementation of <see cref="IAdmExportExchangeMailboxRequestInfo"/>.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	[Serializable]
	internal class AdmExportExchangeMailboxRequestInfo :
		IAdmExportExchangeMailboxRequestInfo, IExchangeMailboxRequestInfo
	{
		/// <summary>
		/// Creates a new instance of the class
		/// with the specified capability flags.
		/// </summary>
		/// <param name="canBeCancelled">See <see cref="CanBeCancelled"/>.</param>
		/// <param name="canBeDeleted">See <see cref="CanBeDeleted"/>.</param>
		public AdmExportExchangeMailboxRequestInfo(bool canBeCancelled, bool canBeDeleted)
		{
			// The flags are assigned only here. CanBeCancelled and CanBeDeleted have no setters,
			// so these values stay as constructed for the object's whole lifetime.
			this.canBeCancelled = canBeCancelled;
			this.canBeDeleted = canBeDeleted;
		}

		#region IAdmExportExchangeMailboxRequestInfo Members.

		public bool CanBeCancelled
		{
			get
			{
				return this.canBeCancelled;
			}
		}

		public bool CanBeDeleted
		{
			get
			{
				return this.canBeDeleted;
			}
		}

		/// <summary>
		/// The status field has no initializer, so Status reads as the enum's zero value until a
		/// setter runs.
		/// </summary>
		public ADM_EXPORTMAILBOXSTATUS_ENUM Status
		{
			get
			{
				return this.status;
			}
			set
			{
				this.status = value;
			}
		}

		public string SourceVersion
		{
			get
			{
				return this.sourceVersion;
			}
			set
			{
				this.sourceVersion = value;
			}
		}

		public string SourceDatabase
		{
			get
			{
				return this.sourceDatabase;
			}
			set
			{
				this.sourceDatabase = value;
			}
		}

		public string SourceServer
		{
			get
			{
				return this.sourceServer;
			}
			set
			{
				this.sourceServer = value;
			}
		}

		public int BadItemsEncountered
		{
			get
			{
				return this.badItemsEncountered;
			}
			set
			{
				this.badItemsEncountered = value;
			}
		}

		public int LargeItemsEncountered
		{
			get
			{
				return this.largeItemsEncountered;
			}
			set
			{
				this.largeItemsEncountered = value;
			}
		}

		/// <summary>
		/// The field keeps the converted form. Reading back gives
		/// ConvertFromInternal(ConvertToInternal(value)), which matches the assigned value only if
		/// that pair round-trips it. Code that reads queuedTimestamp directly sees the internal
		/// form, not what the caller assigned.
		/// </summary>
		public DateTime QueuedTimestamp
		{
			get
			{
				return DateTimeValueExchangeParameter.ConvertFromInternal(this.queuedTimestamp);
			}
			set
			{
				this.queuedTimestamp = DateTimeValueExchangeParameter.ConvertToInternal(value);
			}
		}

		public DateTime StartTimestamp
		{
			get
			{
				return DateTimeValueExchangeParameter.ConvertFromInternal(this.startTimestamp);
			}
			set
			{
				this.startTimestamp = DateTimeValueExchangeParameter.ConvertToInternal(value);
			}
		}

		public DateTime LastUpdateTimestamp
		{
			get
			{
				return DateTimeValueExchangeParameter.ConvertFromInternal(this.lastUpdateTimestamp);
			}
			set
			{
				this.lastUpdateTimestamp = DateTimeValueExchangeParameter.ConvertToInternal(value);
			}
		}

		public DateTime CompletionTimestamp
		{
			get
			{
				return DateTimeValueExchangeParameter.ConvertFromInternal(this.completionTimestamp);
			}
			set
			{
				this.completionTimestamp = DateTimeValueExchangeParameter.ConvertToInternal(value);
			}
		}

		public DateTime SuspendedTimestamp
		{
			get
			{
				return DateTimeValueExchangeParameter.ConvertFromInternal(this.suspendedTimestamp);
			}
			set
			{
				this.suspendedTimestamp = DateTimeValueExchangeParameter.ConvertToInternal(value);
			}
		}

		public int OverallDurationSec
		{
			get
			{
				return this.overallDurationSec;
			}
			set
			{
				this.overallDurationSec = value;
			}
		}

		public int TotalSuspendedDurationSec
		{
			get
			{
				return this.totalSuspendedDurationSec;
			}
			set
			{
				this.totalSuspendedDurationSec = value;
			}
		}

		public int TotalQueuedDurationSec
		{
			get
			{
				return this.totalQueuedDurationSec;
			}
			set
			{
				this.totalQueuedDurationSec = value;
			}
		}

		public int TotalInProgressDurationSec
		{
			get
			{
				return this.totalInProgressDurationSec;
			}
			set
			{
				this.totalInProgressDurationSec = value;
			}
		}

		/// <summary>
		/// The setter keeps the reference it is given, not a copy. The getter returns that same
		/// instance, so a change made through either side shows up on both. Null is accepted and
		/// comes back as null.
		/// </summary>
		public IAdmByteQuantifiedSize BytesTransferred
		{
			get
			{
				return this.bytesTransferred;
			}
			set
			{
				this.bytesTransferred = value;
			}
		}

		public IAdmByteQuantifiedSize BytesTransferredPerMinute
		{
			get
			{
				return this.bytesTransferredPerMinute;
			}
			set
			{
				this.bytesTransferredPerMinute = value;
			}
		}

		/// <summary>
		/// Stored by reference like the size values, so the object read back is the one that was
		/// assigned.
		/// </summary>
		public IADsLargeInteger ItemsTransferred
		{
			get
			{
				return this.itemsTransferred;
			}
			set
			{
				this.itemsTransferred = value;
			}
		}

		public int PercentComplete
		{
			get
			{
				return this.percentComplete;
			}
			set
			{
				this.percentComplete = value;
			}
		}

		public string FailureMessage
		{
			get
			{
				return this.failureMessage;
			}
			set
			{
				this.failureMessage = value;
			}
		}

		public string MRSServerName
		{
			get
			{
				return this.mrsServerName;
			}
			set
			{
				this.mrsServerName = value;
			}
		}

		/// <summary>
		/// See <see cref="IAdmExportExchangeMailboxRequestInfo.DetailedLog"/>.
		/// </summary>
		public string DetailedLog
		{
			// Stored as given: null and empty strings are kept, with no trimming or checks.
			get
			{
				return this.detailedLog;
			}
			set
			{
				this.detailedLog = value;
			}
		}
		
		#endregion IAdmExportExchangeMailboxRequestInfo Members.

		#region Fields.

		/// <summary>
		/// The constructor overwrites both capability fields, so their default false is never
		/// observed.
		/// </summary>
		private bool canBeCancelled;

		private bool canBeDeleted;

		private ADM_EXPORTMAILBOXSTATUS_ENUM status;
		private string sourceVersion;
		private string sourceDatabase;
		private string sourceServer;
		private int badItemsEncountered;
		private int largeItemsEncountered;
		/// <summary>
		/// These five DateTime fields hold values already passed through ConvertToInternal. Until
		/// set they hold default(DateTime), and the getters still run that value through
		/// ConvertFromInternal.
		/// </summary>
		private DateTime queuedTimestamp;
		private DateTime startTimestamp;
		private DateTime lastUpdateTimestamp;
		private DateTime completionTimestamp;
		private DateTime suspendedTimestamp;
		private int overallDurationSec;
		private int totalSuspendedDurationSec;
		private int totalQueuedDurationSec;
		private int totalInProgressDurationSec;
		/// <summary>
		/// The size and count fields are interface references with no initializers, so the getters
		/// return null until a setter has run.
		/// </summary>
		private IAdmByteQuantifiedSize bytesTransferred;
		private IAdmByteQuantifiedSize bytesTransferredPerMinute;
		private IADsLargeInteger itemsTransferred;
		private int percentComplete;
		private string failureMessage;
		private string mrsServerName;
		private string detailedLog;

		#endregion Fields.
	}
}
