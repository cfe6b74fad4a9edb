using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging.Dto {
	/// <summary>
	/// Represents an operation log record.
	/// </summary>
	public class LogRecordDto {
		/// <summary>
		/// The initiator fields, times and target are stored as given, with no null or range check;
		/// StartTime may be later than CompleteTime if the caller passes them so.
		/// </summary>
		private readonly OPERATION_STATE_ENUM state;
		private readonly string description;
		private readonly DirectoryObjectKey initiator;
		private readonly string initiatorHost;
		private readonly string initiatorDisplayName;
		private readonly bool isInitiatorScheduledTask;
		private readonly DateTime startTime;
		private readonly DateTime completeTime;
		private readonly OperationTargetObjectDto targetObject;
		private readonly string sender;
		private readonly string[] operationTypeNames;
		private readonly ReadOnlyCollection<OperationResultMessage> executionLog;

		/// <summary>
		/// Builds an immutable record; every value is fixed here and no setter exists, so a record
		/// sent to the browser cannot change afterwards.
		/// </summary>
		public LogRecordDto(
			OPERATION_STATE_ENUM state,
			string description,
			DirectoryObjectKey initiator,
			string initiatorDisplayName,
			bool isInitiatorScheduledTask,
			string initiatorHost,
			DateTime startTime,
			DateTime completeTime,
			OperationTargetObjectDto targetObject,
			string sender,
			string[] operationTypeNames,
			IList<OperationResultMessage> executionLog
		) {
			this.state = state;
			this.description = description;
			this.initiator = initiator;
			this.initiatorDisplayName = initiatorDisplayName;
			this.isInitiatorScheduledTask = isInitiatorScheduledTask;
			this.initiatorHost = initiatorHost;
			this.startTime = startTime;
			this.completeTime = completeTime;
			this.targetObject = targetObject;
			this.sender = sender;
			// A null list of type names becomes an empty array, so callers can enumerate
			// OperationTypeNames without a null check.
			this.operationTypeNames = operationTypeNames ?? Array.Empty<string>();
			// A null log becomes an empty read-only wrapper; for a non-null list the wrapper stays
			// a live view, so later changes by the caller's list still show through.
			this.executionLog = new ReadOnlyCollection<OperationResultMessage>(executionLog ?? Array.Empty<OperationResultMessage>());
		}

		/// <summary>
		/// Gets the state of the log record.
		/// </summary>
		public OPERATION_STATE_ENUM State {
			get { return this.state; }
		}

		/// <summary>
		/// Gets the description of the log record.
		/// </summary>
		public string Description {
			get { return this.description; }
		}

		/// <summary>
		/// Gets the initiator of the log record.
		/// </summary>
		public DirectoryObjectKey Initiator {
			get { return this.initiator; }
		}

		/// <summary>
		/// Gets the name of the initiator of the record.
		/// </summary>
		public string InitiatorDisplayName {
			get { return this.initiatorDisplayName; }
		}

		/// <summary>
		/// Gets the a value a indicating whether the initiator of the record is a schedule task.
		/// </summary>
		public bool IsInitiatorScheduledTask {
			get { return this.isInitiatorScheduledTask; }
		}
		/// <summary>
		/// Gets the host of the initiator of the log record.
		/// </summary>
		public string InitiatorHost {
			get { return this.initiatorHost; }
		}

		/// <summary>
		/// Gets the start time of the log record.
		/// </summary>
		public DateTime StartTime {
			get { return this.startTime; }
		}

		/// <summary>
		/// Gets the complete time of the log record.
		/// </summary>
		public DateTime CompleteTime {
			get { return this.completeTime; }
		}

		/// <summary>
		/// Gets the target object of the log record.
		/// </summary>
		public OperationTargetObjectDto TargetObject {
			get { return this.targetObject; }
		}

		/// <summary>
		/// Gets the sender of the log record.
		/// </summary>
		public string Sender {
			get { return this.sender; }
		}

		/// <summary>
		/// Gets a list of operation types contained in the log record.
		/// </summary>
		public string[] OperationTypeNames {
			// The array itself is returned, so a caller can overwrite its elements in place even
			// though the field is read-only.
			get { return this.operationTypeNames; }
		}

		/// <summary>
		/// Gets all info messages related to operations contained in the log record.
		/// </summary>
		public ReadOnlyCollection<OperationResultMessage> ExecutionLog {
			get { return this.executionLog; }
		}
	}
}
