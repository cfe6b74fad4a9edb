using System;
using System.Diagnostics;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Logging
{
	/// <summary>
	/// This class provides detailed information about the changes and initiator.
	/// </summary>
	[System.Serializable]
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("2F6DD660-FD34-4F8F-AF96-A569BEE248B0")]
	public class AdmLogRecord : IAdmLogRecord
	{
		/// <summary>
		/// Id and operationId are not set by the constructor; they are filled in later through the
		/// setters and serve as the keys for lazy loading.
		/// </summary>
		int id;
		DateTime startTime;
		DateTime completionTime;
		AdmInitiator initiator;
		string commandSender;
		string[] operationTypes;
		OPERATION_STATE_ENUM state;
		IAdmExecutionLogEntryCollection executionLog;
		string commandDescription;
		string commandDescriptionXml;
		Guid targetObjectGuid;
		ILogRecordDataFetcher dataFetcher;
		string targetObjectName;
		string targetObjectType;
		OperationReasonInfo operationReason;
		string adaxesServiceHostName;
		Guid operationId = Guid.Empty;

		/// <summary>
		/// Initializes a new instance of <see cref="AdmLogRecord"/>.
		/// </summary>
		/// <param name="startTime">Time of the start of execution of the operation in the UTC time zone.</param>
		/// <param name="completionTime">Time of the completion of execution of the operation in the UTC time zone.</param>
		/// <param name="targetObjectGuidBytes">Target object GUID in binary form.</param>
		/// <param name="initiator">Initiator of the operation.</param>
		/// <param name="commandSender">Handler for this operation.</param>
		/// <param name="operationTypes">The operation types. Such as "add" for adding the user account, "mod" for modification, etc.</param>
		/// <param name="commandDescriptionXml">Description of the operation in XML format.</param>
		/// <param name="state">Execution status of the operation.</param>
		/// <param name="executionLog">Log of the result of the execution of the operation.</param>
		/// <param name="targetObjectName">Name of the target object.</param>
		/// <param name="targetObjectType">Type of the target object.</param>
		/// <param name="adaxesServiceHostName">The Adaxes service host name.</param>
		/// <param name="operationReason">An operatoion reason information.</param>
		public AdmLogRecord(
				DateTime startTime,
				DateTime completionTime,
				byte[] targetObjectGuidBytes,
				AdmInitiator initiator,
				string commandSender,
				string[] operationTypes,
				string commandDescriptionXml,
				OPERATION_STATE_ENUM state,
				IAdmExecutionLogEntryCollection executionLog,
				string targetObjectName,
				string targetObjectType,
				string adaxesServiceHostName,
				OperationReasonInfo operationReason)
		{
			this.startTime = startTime;
			this.completionTime = completionTime;
			// The Guid constructor throws unless the array holds exactly 16 bytes, so the record
			// cannot be built from a missing or malformed GUID.
			this.targetObjectGuid = new Guid(targetObjectGuidBytes);
			this.initiator = initiator;
			this.commandSender = commandSender;
			this.commandDescriptionXml = commandDescriptionXml;
			this.state = state;
			this.executionLog = executionLog;
			this.operationTypes = operationTypes;
			this.targetObjectName = targetObjectName;
			this.targetObjectType = targetObjectType;
			this.adaxesServiceHostName = adaxesServiceHostName;
			this.operationReason = operationReason;
		}

		#region IAdmLogRecord Members

		/// <summary>
		/// Time of the start of execution of the operation in the UTC time zone.
		/// </summary>
		public DateTime StartTime
		{
			get
			{
				return startTime;
			}
		}

		/// <summary>
		/// Time of the completion of execution of the operation in the UTC time zone.
		/// </summary>
		public DateTime CompletionTime
		{
			get
			{
				return completionTime;
			}
		}

		/// <summary>
		/// Target object GUID in &quot;{xxxxxxxx-...x}&quot; format.
		/// </summary>
		public string TargetObjectGuid
		{
			get
			{
				// "B" formats the GUID with braces, matching the format of the initiator's Guid
				// property.
				return targetObjectGuid.ToString("B");
			}
		}

		/// <summary>
		/// Name of the target object.
		/// </summary>
		public string TargetObjectName
		{
			get { return targetObjectName; }
		}

		/// <summary>
		/// Type of the target object.
		/// </summary>
		public string TargetObjectType
		{
			get { return targetObjectType; }
		}

		/// <summary>
		/// The Adaxes service host name.
		/// </summary>
		public string AdaxesServiceHostName
		{
			get { return adaxesServiceHostName; }
		}

		/// <summary>
		/// Initiator of the operation.
		/// </summary>
		public IAdmInitiator Initiator
		{
			get { return this.initiator; }
		}

		/// <summary>
		/// Handler for this operation.
		/// </summary>
		public string CommandSender
		{
			get { return this.commandSender; }
		}

		/// <summary>
		/// Execution status of the operation.
		/// </summary>
		public OPERATION_STATE_ENUM State
		{
			get { return state; }
		}

		/// <summary>
		/// Explicit implementation exposes the id as a string to COM callers, while the public
		/// Guid-typed property below serves managed code; Guid.Empty reads as all zeros.
		/// </summary>
		string IAdmLogRecord.OperationId
		{
			get { return operationId.ToString(); }
		}

		/// <summary>
		/// Description of the operation.
		/// </summary>
		public string Description
		{
			get
			{
				// The stripped description is cached on first read; an empty result is stripped
				// again on every read.
				if(string.IsNullOrEmpty(this.commandDescription))
				{
					this.commandDescription = Daldalio.Adaxes.Utils.FormattedMessageXml.StripXmlText(
							this.commandDescriptionXml);
				}

				return commandDescription;
			}
		}

		/// <summary>
		/// Description of the operation in XML format.
		/// </summary>
		public string DescriptionXml
		{
			get { return commandDescriptionXml; }
		}

		/// <summary>
		/// An operation reason.
		/// </summary>
		public string OperationReason
		{
			get { return operationReason?.Value; }
		}

		/// <summary>
		/// A displayed name of a operation reason.
		/// </summary>
		public string OperationReasonLabel
		{
			get { return operationReason?.Label; }
		}

		/// <summary>
		/// Gets a log of the result of the execution of the operation.
		/// </summary>
		/// <returns>The log of the result of the execution of the operation.</returns>
		/// <exception cref="System.InvalidOperationException">data fetcher is not specified.</exception>
		public IAdmExecutionLogEntryCollection GetExecutionLog()
		{
			// A null log means it was not supplied at construction and is loaded once, then kept
			// for later calls.
			if ( null == executionLog )
			{
				if (DataFetcher == null)
					throw new System.InvalidOperationException(Strings.ErrorCantGetExecutionLogDataFetcherNotSpecified);

				// The newer fetcher interface is keyed by operationId; otherwise the older one is
				// keyed by the integer id.
				var dataFetcher2 = GetDataFetcher2();
				executionLog = dataFetcher2 != null
						? dataFetcher2.LoadExecutionLog(operationId)
						: DataFetcher.LoadExecutionLog(id);
			}

			return executionLog;
		}

		/// <summary>
		/// Gets the set of types of operations.
		/// </summary>
		/// <returns>The strings with operation types.</returns>
		/// <exception cref="InvalidOperationException">data fetcher is not specified.</exception>
		public object GetOperationTypes()
		{
			// Loaded the same way as the execution log: once, and only when not given to the
			// constructor.
			if (operationTypes == null)
			{
				if (DataFetcher == null)
					throw new System.InvalidOperationException(Strings.ErrorCantGetOperationTypesDataFetcherNotSpecified);

				var dataFetcher2 = GetDataFetcher2();
				operationTypes = dataFetcher2 != null
						? dataFetcher2.LoadOperationTypes(operationId)
						: DataFetcher.LoadOperationTypes(id);
			}

			return operationTypes;
		}

		#endregion

		#region Internal properties

		public int Id
		{
			get { return id; }
			set { id = value; }
		}

		public Guid OperationId
		{
			get { return operationId; }
			set { operationId = value; }
		}

		public ILogRecordDataFetcher DataFetcher
		{
			get { return dataFetcher; }
			set { dataFetcher = value; }
		}

		internal Guid TargetObjectGuidInternal
		{
			get { return targetObjectGuid; }
		}

		internal OperationReasonInfo OperationReasonInternal
		{
			get { return operationReason; }
		}

		#endregion

		/// <summary>
		/// Returns null when the fetcher lacks the newer interface or when the ping call throws, so
		/// callers fall back to the integer-id path.
		/// </summary>
		ILogRecordDataFetcher2 GetDataFetcher2()
		{
			try
			{
				var result = dataFetcher as ILogRecordDataFetcher2;
				if (result == null)
					return null;

				// The ping confirms the newer interface actually answers before it is used.
				result.PingILogRecordDataFetcher2();
				return result;
			}
			catch (Exception e)
			{
				Debug.Assert(false, e.Message);
				return null;
			}
		}
	}
}
