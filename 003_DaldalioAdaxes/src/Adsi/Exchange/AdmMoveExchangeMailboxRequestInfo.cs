/*
 * Holds the state of one mailbox move request, exposed through IAdmMoveExchangeMailboxRequestInfo
 * and IExchangeMailboxRequestInfo. Besides the source fields it shares with the export request
 * info, it carries target, source-archive and target-archive version/database/server triples. It
 * also holds a remote host name, mailbox and archive totals, and a suspend comment. The
 * constructor fixes the two capability flags, which have no setters. Every other property is a
 * plain field store, except the five timestamps, which go through
 * DateTimeValueExchangeParameter.ConvertToInternal on set and ConvertFromInternal on get. No
 * setter reads or changes another field.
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
	/// A COM-visible implementation of <see cref="IAdmMoveExchangeMailboxRequestInfo"/>.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	[Serializable]
	internal class AdmMoveExchangeMailboxRequestInfo :
		IAdmMoveExchangeMailboxRequestInfo, IExchangeMailboxRequestInfo
	{
		/// <summary>
		/// Creates a new instance of the class
		/// with the specified capability flags.
		/// </summary>
		/// <param name="canBeCancelled">See <see cref="CanBeCancelled"/>.</param>
		/// <param name="canBeDeleted">See <see cref="CanBeDeleted"/>.</param>
		public AdmMoveExchangeMailboxRequestInfo(bool canBeCancelled, bool canBeDeleted)
		{
			// These two assignments are the only writes to the capability fields; with no setters,
			// the flags stay as constructed.
			this.canBeCancelled = canBeCancelled;
			this.canBeDeleted = canBeDeleted;
		}

		#region IAdmMoveExchangeMailboxRequestInfo Members.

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
		/// Typed with ADM_MOVEMAILBOXREQUESTSTATUS_ENUM, not the export enum, so status values from
		/// the two request kinds need an explicit cast to cross over. The field starts at the
		/// enum's zero value.
		/// </summary>
		public ADM_MOVEMAILBOXREQUESTSTATUS_ENUM Status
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

		/// <summary>
		/// The target triple parallels the source triple but each property is set on its own.
		/// Nothing checks that, for example, TargetServer is filled whenever TargetDatabase is.
		/// </summary>
		public string TargetVersion
		{
			get
			{
				return this.targetVersion;
			}
			set
			{
				this.targetVersion = value;
			}
		}

		public string TargetDatabase
		{
			get
			{
				return this.targetDatabase;
			}
			set
			{
				this.targetDatabase = value;
			}
		}

		public string TargetServer
		{
			get
			{
				return this.targetServer;
			}
			set
			{
				this.targetServer = value;
			}
		}

		/// <summary>
		/// The archive triples are separate fields from the primary mailbox ones. Any of them can
		/// be null while the primary values are set, so readers must handle each triple being null
		/// independently.
		/// </summary>
		public string SourceArchiveVersion
		{
			get
			{
				return this.sourceArchiveVersion;
			}
			set
			{
				this.sourceArchiveVersion = value;
			}
		}

		public string SourceArchiveDatabase
		{
			get
			{
				return this.sourceArchiveDatabase;
			}
			set
			{
				this.sourceArchiveDatabase = value;
			}
		}

		public string SourceArchiveServer
		{
			get
			{
				return this.sourceArchiveServer;
			}
			set
			{
				this.sourceArchiveServer = value;
			}
		}

		public string TargetArchiveVersion
		{
			get
			{
				return this.targetArchiveVersion;
			}
			set
			{
				this.targetArchiveVersion = value;
			}
		}

		public string TargetArchiveDatabase
		{
			get
			{
				return this.targetArchiveDatabase;
			}
			set
			{
				this.targetArchiveDatabase = value;
			}
		}

		public string TargetArchiveServer
		{
			get
			{
				return this.targetArchiveServer;
			}
			set
			{
				this.targetArchiveServer = value;
			}
		}

		/// <summary>
		/// Null until assigned; no setter here derives it from the server names.
		/// </summary>
		public string RemoteHostName
		{
			get
			{
				return this.remoteHostName;
			}
			set
			{
				this.remoteHostName = value;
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
		/// that pair round-trips it.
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
		/// The mailbox and archive totals are four independent references. None is computed from
		/// the transfer counters; each stays null unless set.
		/// </summary>
		public IAdmByteQuantifiedSize TotalMailboxSize
		{
			get
			{
				return this.totalMailboxSize;
			}
			set
			{
				this.totalMailboxSize = value;
			}
		}

		/// <summary>
		/// IADsLargeInteger is stored by reference, so the getter returns the very object that was
		/// assigned, and changes to it are visible here.
		/// </summary>
		public IADsLargeInteger TotalMailboxItemCount
		{
			get
			{
				return this.totalMailboxItemCount;
			}
			set
			{
				this.totalMailboxItemCount = value;
			}
		}

		public IAdmByteQuantifiedSize TotalArchiveSize
		{
			get
			{
				return this.totalArchiveSize;
			}
			set
			{
				this.totalArchiveSize = value;
			}
		}

		public IADsLargeInteger TotalArchiveItemCount
		{
			get
			{
				return this.totalArchiveItemCount;
			}
			set
			{
				this.totalArchiveItemCount = value;
			}
		}

		/// <summary>
		/// The setter keeps the caller's reference rather than a copy. Later changes to that object
		/// show through this property too.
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
		/// Null until set. No setter links it to Status or SuspendedTimestamp, so it can hold text
		/// while the request is in any state.
		/// </summary>
		public string SuspendComment
		{
			get
			{
				return this.suspendComment;
			}
			set
			{
				this.suspendComment = value;
			}
		}

		/// <summary>
		/// See <see cref="IAdmMoveExchangeMailboxRequestInfo.DetailedLog"/>.
		/// </summary>
		public string DetailedLog
		{
			// Stored as given; null and empty strings are kept unchanged.
			get
			{
				return this.detailedLog;
			}
			set
			{
				this.detailedLog = value;
			}
		}
		
		#endregion IAdmMoveExchangeMailboxRequestInfo Members.

		#region Fields.

		/// <summary>
		/// The constructor always overwrites this field and canBeDeleted, so their default false is
		/// never observed.
		/// </summary>
		private bool canBeCancelled;

		private bool canBeDeleted;

		/// <summary>
		/// Has no initializer, so Status reads as the enum's zero value until assigned.
		/// </summary>
		private ADM_MOVEMAILBOXREQUESTSTATUS_ENUM status;
		private string sourceVersion;
		private string sourceDatabase;
		private string sourceServer;
		private string targetVersion;
		private string targetDatabase;
		private string targetServer;
		private string sourceArchiveVersion;
		private string sourceArchiveDatabase;
		private string sourceArchiveServer;
		private string targetArchiveVersion;
		private string targetArchiveDatabase;
		private string targetArchiveServer;
		private string remoteHostName;
		private int badItemsEncountered;
		private int largeItemsEncountered;
		/// <summary>
		/// These five DateTime fields hold values already passed through ConvertToInternal. Until
		/// set they hold default(DateTime), which the getters still pass through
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
		/// The size and count fields are interface references with no initializers. They are null
		/// until set, and the getters then return null.
		/// </summary>
		private IAdmByteQuantifiedSize totalMailboxSize;
		private IADsLargeInteger totalMailboxItemCount;
		private IAdmByteQuantifiedSize totalArchiveSize;
		private IADsLargeInteger totalArchiveItemCount;
		private IAdmByteQuantifiedSize bytesTransferred;
		private IAdmByteQuantifiedSize bytesTransferredPerMinute;
		private IADsLargeInteger itemsTransferred;
		private int percentComplete;
		private string failureMessage;
		private string mrsServerName;
		private string suspendComment;
		private string detailedLog;

		#endregion Fields.
	}
}
