using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging
{
    /// <summary>
    /// Stores a log record.
    /// </summary>
    public class LogRecord
    {
        /// <summary>
        /// Immutable audit log entry; every field is set once in the constructor and only read
        /// afterwards.
        /// </summary>
        private readonly OPERATION_STATE_ENUM state;
        private readonly string description;
        private readonly string descriptionXml;
        private readonly DateTime startTime;
        private readonly DateTime completeTime;
        private readonly string sender;
        private readonly LogRecordOperationInitiator initiator;
        private readonly LogRecordTargetObject targetObject;
        private readonly string[] operationTypeNames;
        /// <summary>
        /// Wrapped read-only so consumers of the record cannot change its execution messages.
        /// </summary>
        private readonly ReadOnlyCollection<OperationResultMessage> executionLog;

        /// <summary>
        /// Creates new instance of <see cref="LogRecord"/>.
        /// </summary>
        public LogRecord(OPERATION_STATE_ENUM state, string description, string descriptionXml, DateTime startTime,
            DateTime completeTime, string sender, LogRecordOperationInitiator initiator, LogRecordTargetObject targetObject,
            string[] operationTypeNames, IList<OperationResultMessage> executionLog)
        {
            this.state = state;
            this.description = description;
            this.descriptionXml = descriptionXml;
            this.startTime = startTime;
            this.completeTime = completeTime;
            this.sender = sender;
            this.initiator = initiator;
            this.targetObject = targetObject;
            // The array is kept as passed, not copied, so a caller holding it can still change its
            // elements.
            this.operationTypeNames = operationTypeNames;
            // A null log becomes an empty collection, so ExecutionLog is never null. The wrapper
            // still reflects later changes to the list passed in, since it does not copy it.
            this.executionLog = new ReadOnlyCollection<OperationResultMessage>(executionLog ?? Array.Empty<OperationResultMessage>());
        }

        /// <summary>
        /// State of the operation.
        /// </summary>
        public OPERATION_STATE_ENUM State
        {
            get { return state; }
        }

        /// <summary>
        /// Text description of the operation. <see cref="DescriptionXml"/> to get text
        /// description with proper localization.
        /// </summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>
        /// XML-based text description of the operation compatible with Adaxes constructors.
        /// </summary>
        public string DescriptionXml
        {
            get { return descriptionXml; }
        }

        /// <summary>
        /// Time when the operation was started.
        /// </summary>
        public DateTime StartTime
        {
            get { return startTime; }
        }

        /// <summary>
        /// Time when the operation was finished.
        /// </summary>
        public DateTime CompleteTime
        {
            get { return completeTime; }
        }

        /// <summary>
        /// Sender of the operation: Web Interface, Object Picker, etc.
        /// </summary>
        public string Sender
        {
            get { return sender; }
        }

        /// <summary>
        /// Object that has initiated the operation.
        /// </summary>
        public LogRecordOperationInitiator Initiator
        {
            get { return initiator; }
        }

        /// <summary>
        /// Object that was the target of the operation.
        /// </summary>
        public LogRecordTargetObject TargetObject
        {
            get { return targetObject; }
        }

        /// <summary>
        /// Type of the operation.
        /// </summary>
        public string[] OperationTypeNames
        {
            // Returns the stored array itself; writing to it changes this record.
            get { return operationTypeNames; }
        }

        /// <summary>
        /// Messages of the operation execution.
        /// </summary>
        public ReadOnlyCollection<OperationResultMessage> ExecutionLog
        {
            get { return executionLog; }
        }
    }
}
