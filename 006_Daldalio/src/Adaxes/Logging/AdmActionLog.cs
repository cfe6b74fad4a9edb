/*
 * Exposes the action log of a directory object, filtered by start time, end time and command
 * sender. AdmActionLog keeps the filter in a LogRequestParams created on first use. It builds an
 * AdmLog from the current database provider and the GUID in adm-InspectedObjectGuid, and caches it
 * until a filter setter runs. AdmActionLogPipelined keeps its own filter. Each read of its Log
 * runs a ReadActionLogOperation that binds to the inspected object and issues a client read-log
 * command. It then copies the filter onto the returned object and returns that object's Log.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Logging
{
	#region AdmActionLog class
	[DirectoryObjectType("adm-ActionLogInfo")]
	public class AdmActionLog : AdmContainer, IAdmActionLog
	{
		#region Class-specific data members

		/// <summary>
		/// Excluded from serialization, so a deserialized instance starts with no cached log and
		/// default filter values, and GetLog rebuilds on first use.
		/// </summary>
		[NonSerialized]
		AdmLog log;
		[NonSerialized]
		LogRequestParams logRequestParams;

		/// <summary>
		/// Every filter setter sets this, so the next Log read builds a new AdmLog instead of
		/// returning the cached one.
		/// </summary>
		[NonSerialized]
		bool logRequestParamsModified = false;

		#endregion

		#region Object creation
		public AdmActionLog ()
		{
		}

		public AdmActionLog (AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{
		}
		#endregion


		#region AdmObject methods
		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get { return objectTypeInfo; }
		}


		/// <summary>
		/// A single static instance, shared by all objects of this class, pairs the pipelined
		/// wrapper type with the interface.
		/// </summary>
		private static readonly AdmObjectTypeInfo objectTypeInfo =
			new AdmObjectTypeInfo (typeof (AdmActionLogPipelined), typeof (IAdmActionLog));
		#endregion

		#region IAdmActionLog implementation

		public DateTime StartDateTime
		{
			get => LogRequestParams.StartDateTime;
			set
			{
				logRequestParamsModified = true;
				LogRequestParams.StartDateTime = value;
			}
		}

		public DateTime EndDateTime
		{
			get => LogRequestParams.EndDateTime;
			set
			{
				logRequestParamsModified = true;
				LogRequestParams.EndDateTime = value;
			}
		}

		public string CommandSender
		{
			get => LogRequestParams.CommandSender;
			set
			{
				logRequestParamsModified = true;
				LogRequestParams.CommandSender = value;
			}
		}

		public IAdmLog Log => GetLog();

		/// <summary>
		/// Created on first access, so getters called before any setter return LogRequestParams
		/// defaults.
		/// </summary>
		private LogRequestParams LogRequestParams => logRequestParams ??= new LogRequestParams();

		#endregion

		#region Pipelined and Nonpipelined Transformations

		protected override AdmObjectPipelined CreatePipelinedObject ()
		{
			return new AdmActionLogPipelined (this);
		}

		#endregion

		private IAdmLog GetLog()
		{
			// Rebuilds when the filter changed or nothing is cached. For example, set
			// StartDateTime and then read Log twice: the first read builds a new log and the
			// second returns the same instance.
			if (logRequestParamsModified || log == null)
			{
				// The Guid constructor throws if the attribute value is null or not exactly 16
				// bytes.
				LogRequestParams.InitiatorGuid = new Guid((byte[])this.Get("adm-InspectedObjectGuid"));
				log = new AdmLog(DbAccessProviderFactory.Instance.GetCurrentProvider(), LogRequestParams);
				logRequestParamsModified = false;
			}
			return log;
		}

	} // endclass AdmActionLog
	#endregion


	#region AdmActionLogPipelined class
	[ComVisible(true)]
	public class AdmActionLogPipelined : AdmContainerPipelined, IAdmActionLog
	{
		/// <summary>
		/// This filter lives only on the wrapper and reaches the returned object only when GetLog
		/// copies it over.
		/// </summary>
		private LogRequestParams logRequestParams;

		public AdmActionLogPipelined (AdmActionLog nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}

		#region Simple Methods
		public DateTime StartDateTime
		{
			get => LogRequestParams.StartDateTime;
			set => LogRequestParams.StartDateTime = value;
		}

		public DateTime EndDateTime
		{
			get => LogRequestParams.EndDateTime;
			set => LogRequestParams.EndDateTime = value;
		}

		public string CommandSender
		{
			get => LogRequestParams.CommandSender;
			set => LogRequestParams.CommandSender = value;
		}

		public IAdmLog Log => GetLog();

		private LogRequestParams LogRequestParams => logRequestParams ??= new LogRequestParams();
		#endregion

		#region Implementation details

		private sealed class ReadActionLogOperation : PipelinedObjectOperation
		{
			private IAdmActionLog result = null;

			public ReadActionLogOperation(AdmObjectPipelined parentObject)
				: base(parentObject)
			{
			}

			public IAdmActionLog Result => result;

			protected override string BuildOperationNameWithoutCommand ()
			{
				return string.Format(System.Globalization.CultureInfo.CurrentCulture,
					ActionNameTemplates.ReadActivityLogPresentSpecificCapitalized,
					ObjectNameForOperationName);
			}

			protected override ICommand CreateCommand (bool resolveValueRefs)
			{
				var inspectedObject = AdmObjectBinder.BindToObject(
					new Guid((byte[])ParentObject.NonPipelinedObject.Get("adm-InspectedObjectGuid")),
					ParentObject.ObjectInfo.ClientContext, false, null);
				// The action-log type selects which log the read command returns.
				var action = new ReadLogAction(ParentObject.ObjectInfo.ClientContext, false) { LogType = ADM_LOG_TYPE_ENUM.ADM_LOG_TYPE_ACTIONLOG };
				return action.ToCommand(inspectedObject, Daldalio.Adaxes.CommandPipeline.CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
			}

			protected override void ProcessResult(ICommand command)
			{
				if (command == null)
				{
					throw new ArgumentNullException(nameof(command));
				}
				// The cast throws if the result is not an IAdmActionLog. A null result leaves
				// Result null, and GetLog then returns null.
				result = (IAdmActionLog)command.Result;
			}
		}
		#endregion

		#region Private members

		private IAdmLog GetLog()
		{
			// Each Log read runs a new operation, so nothing is cached on the wrapper.
			var operation = new ReadActionLogOperation(this);
			ExecuteOperation(operation, false);
			var readActionLog = operation.Result;
			if (readActionLog == null)
			{
				return null;
			}

			// The filter must be copied before reading Log so the returned log uses this wrapper's
			// range and sender.
			readActionLog.StartDateTime = LogRequestParams.StartDateTime;
			readActionLog.EndDateTime = LogRequestParams.EndDateTime;
			readActionLog.CommandSender = LogRequestParams.CommandSender;

			return readActionLog.Log;
		}

		#endregion

	} // endclass AdmActionLogPipelined
	#endregion
}
