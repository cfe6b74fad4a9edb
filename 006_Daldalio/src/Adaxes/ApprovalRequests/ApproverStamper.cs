/*
 * Records on each pending approval request which approvers currently apply, writing their GUIDs to
 * adm-ApproversGuidStamped and the time to adm-WhenApproversStamped. A periodic task searches the
 * requests container for pending requests not stamped within the configured period and stamps them
 * oldest first on a separate thread. In a multi-server setup it skips any request another service
 * stamped after the search. Single requests can be stamped synchronously or as a thread-pool task.
 * Both paths share StampApproverGuids, which diffs the computed approvers against the stored set,
 * and LogTaskFinishedInfo, which gathers per-request errors and warnings into one log entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Task = Daldalio.Adaxes.Utils.Task;

namespace Daldalio.Adaxes.ApprovalRequests;

internal class ApproverStamper
{
	private class StampAllRequestsApproversTask : Task
	{
		/// <summary>
		/// Per-run state; RunTime is taken once at construction, so StampMaxTime is the same cutoff
		/// for the search and for the later recheck.
		/// </summary>
		private class StampApproversContext
		{
			private readonly TimeSpan stampPeriod;

			private readonly bool isMultiServerEnvironment;

			private readonly DateTime runTime;

			private readonly List<StampApprovalInfo> approvalsToStamp;

			public TimeSpan StampPeriod => stampPeriod;

			public bool IsMultiServerEnvironment => isMultiServerEnvironment;

			public DateTime RunTime => runTime;

			/// <summary>
			/// Requests stamped at or before this cutoff are due: with a one-hour period and a run
			/// at 12:00 UTC it is 11:00 UTC.
			/// </summary>
			public DateTime StampMaxTime => RunTime.Subtract(StampPeriod);

			public List<StampApprovalInfo> ApprovalsToStamp => approvalsToStamp;

			public StampApproversContext(TimeSpan stampPeriod, bool isMultiServerEnvironment)
			{
				this.isMultiServerEnvironment = isMultiServerEnvironment;
				this.stampPeriod = stampPeriod;
				runTime = DateTime.UtcNow;
				approvalsToStamp = new List<StampApprovalInfo>();
			}
		}

		private readonly TimeSpan stampPeriod;

		private readonly IAdamInfrastructureQueries infrastructureQueries;

		public override TaskExecutionMode ExecutionMode => TaskExecutionMode.SeparateThread;

		public StampAllRequestsApproversTask(TimeSpan stampPeriod, IAdamInfrastructureQueries infrastructureQueries)
		{
			this.stampPeriod = stampPeriod;
			this.infrastructureQueries = infrastructureQueries;
		}

		public override void Execute()
		{
			try
			{
				// More than one instance host name means other services may stamp the same
				// requests at the same time, which turns on the recheck in
				// IsStampedByAnotherService.
				bool isMultiServerEnvironment = infrastructureQueries.GetInstancesDnsHostNames().Length > 1;
				StampApproversContext context = new StampApproversContext(stampPeriod, isMultiServerEnvironment);
				LoadApprovalsToStamp(context);
				StampApprovals(context);
				LogTaskFinishedInfo(context.ApprovalsToStamp);
			}
			catch (Exception exception)
			{
				// Failures outside the per-request loop, such as in the search itself, end the run
				// and are logged here; per-request failures are kept on each StampApprovalInfo
				// instead.
				Logger.Log(2604, new LogMessageOptions
				{
					Exception = exception
				});
			}
		}

		public override string ToString()
		{
			return "Stamp Approval Requests Approvers";
		}

		private void LoadApprovalsToStamp(StampApproversContext context)
		{
			IAdmObject requestContainer = (IAdmObject)ApprovalRequestsCommandProcessor.RequestsContainer;
			// Matches requests whose adm-ApprovalState is 0 and that were either never stamped or
			// last stamped at or before StampMaxTime.
			CompoundCriteriaItem compoundCriteria = new CompoundCriteriaItem
			{
				LogicalOperator = LogicalOperator.And,
				Items = 
				{
					SimpleCriteriaItem.CreateEqual("adm-ApprovalState", 0),
					new CompoundCriteriaItem
					{
						LogicalOperator = LogicalOperator.Or,
						Items = 
						{
							SimpleCriteriaItem.CreateEmpty("adm-WhenApproversStamped", true),
							new SimpleCriteriaItem
							{
								Property = "adm-WhenApproversStamped",
								Operator = "le",
								Values = { context.StampMaxTime }
							}
						}
					}
				}
			};
			Criteria criteria = new Criteria(compoundCriteria, "adm-ApprovalRequest");
			// One-level search directly under the requests container, loading only the properties
			// StampApprovalInfo reads.
			IEnumerable<AdmSearchResult> searchResults = DirectorySearcherBuilder.Default(requestContainer.ObjectInfo.Path).Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL).Criteria(criteria)
				.AddPropertiesToLoad(StampApprovalInfo.RequiredProperties)
				.Build();
			foreach (AdmSearchResult result in searchResults)
			{
				if (Aborted)
				{
					// On abort, returns with the requests loaded so far and skips the sort.
					return;
				}
				StampApprovalInfo approvalInfo = new StampApprovalInfo(result);
				context.ApprovalsToStamp.Add(approvalInfo);
			}
			// Ascending LastStampTime puts the longest-unstamped requests first, so a run that is
			// aborted part way has handled the most overdue ones.
			context.ApprovalsToStamp.Sort((StampApprovalInfo x, StampApprovalInfo y) => x.LastStampTime.CompareTo(y.LastStampTime));
		}

		private void StampApprovals(StampApproversContext context)
		{
			foreach (StampApprovalInfo approvalInfo in context.ApprovalsToStamp)
			{
				if (Aborted)
				{
					break;
				}
				try
				{
					if (IsStampedByAnotherService(approvalInfo, context))
					{
						continue;
					}
					StampApproverGuids(approvalInfo);
				}
				catch (Exception exception)
				{
					// The exception is kept on the request and the loop moves on, so one failing
					// request does not stop the rest; LogTaskFinishedInfo reports it.
					approvalInfo.Exception = exception;
				}
			}
		}

		private static bool IsStampedByAnotherService(StampApprovalInfo approvalInfo, StampApproversContext context)
		{
			if (!context.IsMultiServerEnvironment)
			{
				return false;
			}
			// Rereads adm-WhenApproversStamped from the directory instead of using the searched
			// value. A time later than StampMaxTime means it was stamped after this run loaded it,
			// so it is skipped. A missing value reads as DateTime.MinValue, which never counts as
			// later.
			return approvalInfo.GetApprovalRequest().GetAttributeValue("adm-WhenApproversStamped", DateTime.MinValue, reloadValue: true) > context.StampMaxTime;
		}
	}

	private class StampOneRequestApproversTask : Task
	{
		private readonly Guid approvalRequestId;

		public override TaskExecutionMode ExecutionMode => TaskExecutionMode.ThreadPool;

		public StampOneRequestApproversTask(Guid approvalRequestId)
		{
			this.approvalRequestId = approvalRequestId;
		}

		public override void Execute()
		{
			try
			{
				StampApprovalInfo approvalInfo = StampApprovalRequestCore(approvalRequestId);
				// Null means no pending request with this GUID was found, so nothing is logged.
				if (approvalInfo != null)
				{
					LogTaskFinishedInfo(new StampApprovalInfo[1] { approvalInfo });
				}
			}
			catch (Exception exception)
			{
				Logger.Log(2604, new LogMessageOptions
				{
					Exception = exception
				});
			}
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Stamp Approvers of Request {0}", approvalRequestId);
		}
	}

	private class StampApprovalInfo
	{
		/// <summary>
		/// Loaded by both searches; the stamp time and the stored GUIDs are read from these search
		/// values, not from the bound object.
		/// </summary>
		public static readonly string[] RequiredProperties = new string[8] { "objectGuid", "objectClass", "adm-ApprovalRequestGuid", "adm-ApproversGuidStamped", "adm-WhenApproversStamped", "adm-ApprovalRequestorGuid", "adm-ApprovalRequestorDomain", "adm-TargetObjectGuid" };

		private readonly AdmSearchResult searchResult;

		private readonly DateTime lastStampTime;

		private List<string> warnings;

		private Exception exception;

		public DateTime LastStampTime => lastStampTime;

		public Exception Exception
		{
			get
			{
				return exception;
			}
			set
			{
				exception = value;
			}
		}

		/// <summary>
		/// Binds the request again on each read; in this class it is read only while building log
		/// text.
		/// </summary>
		public string ApprovalDisplayName
		{
			get
			{
				IAdmObject approvalRequest = GetApprovalRequest();
				IAdmApprovalRequest request = (IAdmApprovalRequest)approvalRequest;
				return string.Format(CultureInfo.CurrentCulture, Strings.ApprovalRequestDisplayNameTemplate, approvalRequest.ObjectInfo.ObjectGuid, request.DescriptionOfOperationToApprove);
			}
		}

		public StampApprovalInfo(AdmSearchResult searchResult)
		{
			this.searchResult = searchResult;
			lastStampTime = this.searchResult.GetValue<DateTime>("adm-WhenApproversStamped");
		}

		/// <summary>
		/// Returns null, not an empty set, when the search result gives no values, which
		/// StampApproverGuids treats as nothing stamped yet. The returned set is changed by that
		/// diff.
		/// </summary>
		public HashSet<Guid> GetStampedApproverGuids()
		{
			byte[][] guidsBytes = searchResult.GetValues<byte[]>("adm-ApproversGuidStamped");
			if (guidsBytes == null)
			{
				return null;
			}
			HashSet<Guid> guids = new HashSet<Guid>(guidsBytes.Length);
			foreach (byte[] guidBytes in guidsBytes)
			{
				guids.Add(new Guid(guidBytes));
			}
			return guids;
		}

		public IAdmObject GetApprovalRequest()
		{
			return AdmObjectBinder.BindToObject(searchResult, (ClientContext)null, pipelined: false);
		}

		public void AddWarning(string warning)
		{
			if (warnings == null)
			{
				warnings = new List<string>();
			}
			warnings.Add(warning);
		}

		public string[] GetWarnings()
		{
			return warnings?.ToArray() ?? Array.Empty<string>();
		}
	}

	/// <summary>
	/// At most this many approvers are written per request; any beyond it are dropped and a warning
	/// is recorded.
	/// </summary>
	private const int stampedApproverCountLimit = 1000;

	/// <summary>
	/// The period is read once, so a later configuration change does not reschedule the task; it
	/// serves both as the run interval and as the staleness cutoff. The task is unregistered when
	/// the service shuts down.
	/// </summary>
	public static void InitPeriodicalTask()
	{
		TimeSpan stampPeriod = GetStampPeriod();
		StampAllRequestsApproversTask task = new StampAllRequestsApproversTask(stampPeriod, AdamInfrastructureQueries.Instance);
		TaskManager.Instance.RegisterPeriodicalTask(task, stampPeriod);
		Initializer.ServiceShuttingDown += delegate
		{
			TaskManager.Instance.UnregisterPeriodicalTask(task);
		};
	}

	public static void StampApprovalRequestAsync(Guid approvalRequestId)
	{
		StampOneRequestApproversTask task = new StampOneRequestApproversTask(approvalRequestId);
		TaskManager.Instance.ExecuteTaskAsync(task);
	}

	/// <summary>
	/// Runs on the caller's thread and lets exceptions propagate, while the task used by
	/// StampApprovalRequestAsync logs them.
	/// </summary>
	public static void StampApprovalRequest(Guid approvalRequestId)
	{
		StampApprovalRequestCore(approvalRequestId);
	}

	private static TimeSpan GetStampPeriod()
	{
		return (TimeSpan)ConfigurationParameterCache.Instance.GetParameter("Approvals.StampApproversPeriod");
	}

	private static StampApprovalInfo? StampApprovalRequestCore(Guid approvalRequestId)
	{
		IAdmObject requestContainer = (IAdmObject)ApprovalRequestsCommandProcessor.RequestsContainer;
		// Matches only this objectGuid with adm-ApprovalState 0, so a request that is no longer
		// pending is not stamped again.
		CompoundCriteriaItem compoundCriteria = new CompoundCriteriaItem
		{
			LogicalOperator = LogicalOperator.And,
			Items = 
			{
				SimpleCriteriaItem.CreateEqual("adm-ApprovalState", 0),
				SimpleCriteriaItem.CreateEqual("objectGuid", approvalRequestId)
			}
		};
		Criteria criteria = new Criteria(compoundCriteria, "adm-ApprovalRequest");
		AdmSearchResult[] searchResults = DirectorySearcherBuilder.Default(requestContainer.ObjectInfo.Path).Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL).Criteria(criteria)
			.AddPropertiesToLoad(StampApprovalInfo.RequiredProperties)
			.Build().ToArray();
		if (searchResults.Length == 0)
		{
			return null;
		}
		StampApprovalInfo approvalToStamp = new StampApprovalInfo(searchResults[0]);
		StampApproverGuids(approvalToStamp);
		return approvalToStamp;
	}

	private static void StampApproverGuids(StampApprovalInfo approvalInfo)
	{
		IAdmObject approvalRequest = approvalInfo.GetApprovalRequest();
		IAdmApprovalRequest4 request4 = approvalRequest as IAdmApprovalRequest4;
		// A request that does not expose IAdmApprovalRequest4 is left unchanged and gets no
		// timestamp.
		if (request4 == null)
		{
			return;
		}
		IAdmRequestApproversInfo2 approversInfo = (IAdmRequestApproversInfo2)request4.GetApproversInfo();
		IAdmTop submitter = null;
		// A COM error while reading the requestor or the target leaves it null, and GetApproversEx
		// is then called with that null.
		try
		{
			submitter = request4.Requestor;
		}
		catch (COMException)
		{
		}
		IAdmTop toApproveObject = null;
		try
		{
			toApproveObject = request4.TargetObject;
		}
		catch (COMException)
		{
		}
		IAdmApprovers approvers = approversInfo.GetApproversEx(submitter, toApproveObject);
		int count = approvers.Count;
		// With 1500 approvers, only indexes 0 to 999 are read and one warning is added.
		if (count > stampedApproverCountLimit)
		{
			string warning = string.Format(CultureInfo.CurrentCulture, Strings.WarningStampApproversLimitTemplate, stampedApproverCountLimit);
			approvalInfo.AddWarning(warning);
			count = stampedApproverCountLimit;
		}
		List<Guid> approverGuids = new List<Guid>(count);
		for (int i = 0; i < count; i++)
		{
			IAdmObject approver = (IAdmObject)approvers.GetObject(i);
			approverGuids.Add(approver.ObjectInfo.ObjectGuid);
		}
		List<object> confirmedApproversGuids = null;
		List<object> removedApproversGuids = null;
		// Stored GUIDs not among the current approvers stay in the set and are deleted, and
		// current approvers not yet stored are appended. Stored {A,B} with current {B,C} appends C
		// and deletes A.
		HashSet<Guid> currentlyConfirmedApproversGuids = approvalInfo.GetStampedApproverGuids();
		if (currentlyConfirmedApproversGuids == null)
		{
			// With nothing stored, every current approver is appended; an empty approver list
			// appends nothing.
			if (approverGuids.Count != 0)
			{
				confirmedApproversGuids = new List<object>(approverGuids.Count);
				foreach (Guid guid in approverGuids)
				{
					confirmedApproversGuids.Add(guid.ToByteArray());
				}
			}
		}
		else
		{
			foreach (Guid approverGuid in approverGuids)
			{
				if (!currentlyConfirmedApproversGuids.Remove(approverGuid))
				{
					if (confirmedApproversGuids == null)
					{
						confirmedApproversGuids = new List<object>();
					}
					confirmedApproversGuids.Add(approverGuid.ToByteArray());
				}
			}
			if (currentlyConfirmedApproversGuids.Count > 0)
			{
				removedApproversGuids = new List<object>(currentlyConfirmedApproversGuids.Count);
				foreach (Guid removedGuid in currentlyConfirmedApproversGuids)
				{
					removedApproversGuids.Add(removedGuid.ToByteArray());
				}
			}
		}
		IADs approvalRequestAds = (IADs)approvalRequest;
		// The time is written on every call, even when the approver set is unchanged, so the
		// request drops out of the periodic search until the period passes again.
		approvalRequestAds.Put("adm-WhenApproversStamped", DateTime.UtcNow);
		bool isApproversConfirmationInformationModified = false;
		if (confirmedApproversGuids != null)
		{
			approvalRequestAds.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, "adm-ApproversGuidStamped", confirmedApproversGuids.ToArray());
			// Each PutEx is committed by its own SetInfo; the first commit also writes the
			// timestamp.
			approvalRequestAds.SetInfo();
			isApproversConfirmationInformationModified = true;
		}
		if (removedApproversGuids != null)
		{
			approvalRequestAds.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE, "adm-ApproversGuidStamped", removedApproversGuids.ToArray());
			approvalRequestAds.SetInfo();
			isApproversConfirmationInformationModified = true;
		}
		// When neither list was written, this SetInfo commits the timestamp alone.
		if (!isApproversConfirmationInformationModified)
		{
			approvalRequestAds.SetInfo();
		}
	}

	/// <summary>
	/// A request with an exception is listed under Errors and its warnings are left out; other
	/// requests with warnings go under Warnings. Entries are separated by blank lines, and nothing
	/// is logged when no request has either.
	/// </summary>
	private static void LogTaskFinishedInfo(IList<StampApprovalInfo> stampedApprovals)
	{
		StringBuilder? errors = null;
		StringBuilder? warnings = null;
		foreach (StampApprovalInfo approvalInfo in stampedApprovals)
		{
			if (approvalInfo.Exception != null)
			{
				if (errors == null)
				{
					errors = new StringBuilder();
					errors.Append(Daldalio.Adaxes.Resources.LoggingStrings.Errors);
					errors.Append(":");
					errors.AppendLine();
					errors.AppendLine();
				}
				else
				{
					errors.AppendLine();
				}
				errors.AppendLine(approvalInfo.ApprovalDisplayName);
				errors.AppendLine(approvalInfo.Exception.Message);
				continue;
			}
			string[] messages = approvalInfo.GetWarnings();
			if (messages.Length == 0)
			{
				continue;
			}
			if (warnings == null)
			{
				warnings = new StringBuilder();
				warnings.Append(Daldalio.Adaxes.Resources.LoggingStrings.Warnings);
				warnings.Append(":");
				warnings.AppendLine();
				warnings.AppendLine();
			}
			else
			{
				warnings.AppendLine();
			}
			warnings.AppendLine(approvalInfo.ApprovalDisplayName);
			foreach (string message in messages)
			{
				warnings.AppendLine(message);
			}
		}
		if (errors == null && warnings == null)
		{
			return;
		}
		// Event 2604 is used if any error was collected, otherwise 2605; errors come before
		// warnings in the message.
		int logEvent = ((errors != null) ? 2604 : 2605);
		StringBuilder logMessage = new StringBuilder();
		if (errors != null)
		{
			logMessage.AppendLine(errors.ToString());
		}
		if (warnings != null)
		{
			if (logMessage.Length > 0)
			{
				logMessage.AppendLine();
			}
			logMessage.AppendLine(warnings.ToString());
		}
		Logger.Log(logEvent, new LogMessageOptions
		{
			AdditionalInfo = logMessage
		});
	}
}
