using System;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.App.Logging
{
    /// <summary>
    /// Represents operation result execution log record.
    /// </summary>
    public class LogRecordModel
    {
        OPERATION_STATE_ENUM state;
        string description;
        string descriptionXml;
        DirectoryObjectKey initiator;
        string initiatorHost;
        string initiatorDisplayName;
        bool isInitiatorScheduledTask;
        DateTime startTime;
        DateTime completeTime;
        OperationTargetObject targetObject;
        string sender;
        string[] operationTypeNames;
        ReadOnlyCollection<OperationResultMessage> executionLog;


        /// <summary>
        /// Initializes a new instance of the <see cref="LogRecordModel"/> class.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="description">The description.</param>
        /// <param name="descriptionXml">The description XML.</param>
        /// <param name="initiator">The initiator.</param>
        /// <param name="initiatorDisplayName">The display name of the initiator.</param>
        /// <param name="isInitiatorScheduledTask">
        /// A value indicating whether the initiator is a task.
        /// </param>
        /// <param name="initiatorHost">The initiator host.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="completeTime">The completion time.</param>
        /// <param name="targetObject">The target object.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="operationTypeNames">The operation type names.</param>
        /// <param name="executionLog">The execution log.</param>
        public LogRecordModel(
            OPERATION_STATE_ENUM state,
            string description,
            string descriptionXml,
            DirectoryObjectKey initiator,
            string initiatorDisplayName,
            bool isInitiatorScheduledTask,
            string initiatorHost,
            DateTime startTime,
            DateTime completeTime,
            OperationTargetObject targetObject,
            string sender,
            string[] operationTypeNames,
            IList<OperationResultMessage> executionLog)
        {
            this.state = state;
            this.description = description;
            this.descriptionXml = descriptionXml;
            this.initiator = initiator;
            this.initiatorDisplayName = initiatorDisplayName;
            this.isInitiatorScheduledTask = isInitiatorScheduledTask;
            this.initiatorHost = initiatorHost;
            this.startTime = startTime;
            this.completeTime = completeTime;
            this.targetObject = targetObject;
            this.sender = sender;
            // Null inputs are replaced with empty collections, so OperationTypeNames and
            // ExecutionLog are never null.
            this.operationTypeNames = operationTypeNames ?? new string[0];
            // ReadOnlyCollection wraps the caller's list instead of copying it, so later changes
            // made through that list are visible here.
            this.executionLog = new ReadOnlyCollection<OperationResultMessage>(executionLog ?? new OperationResultMessage[0]);
        }


        /// <summary>
        /// Gets the status of the operation.
        /// </summary>
        /// <value>
        /// The status of the operation.
        /// </value>
        public OPERATION_STATE_ENUM State
        {
            get { return this.state; }
        }

        /// <summary>
        /// Gets the description of the operation.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description
        {
            get { return this.description; }
        }

        /// <summary>
        /// Gets the XML description of the operation.
        /// </summary>
        /// <value>
        /// The XML description.
        /// </value>
        public string DescriptionXml
        {
            get { return this.descriptionXml; }
        }

        /// <summary>
        /// Gets the key of the operation initiator.
        /// </summary>
        /// <value>
        /// The DN or GUID of the initiator, or null if the initiator is not resolved.
        /// </value>
        public DirectoryObjectKey Initiator
        {
            // Holds a DN key when the initiator resolved, and null when it is well-known or the
            // lookup failed.
            get { return this.initiator; }
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string InitiatorDisplayName
        {
            // This is the resolved object's name, or the logged name for a well-known principal,
            // and null when the lookup failed.
            get { return this.initiatorDisplayName; }
        }

        /// <summary>
        /// Gets a value indicating whether the initiator is a task.
        /// </summary>
        /// <value>
        /// True if the initiator is a task, false otherwise.
        /// </value>
        public bool IsInitiatorScheduledTask
        {
            get { return this.isInitiatorScheduledTask; }
        }

        /// <summary>
        /// Gets the host of the initiator.
        /// </summary>
        /// <value>
        /// The initiator host.
        /// </value>
        public string InitiatorHost
        {
            get { return this.initiatorHost; }
        }

        /// <summary>
        /// Gets the time when the execution was started.
        /// </summary>
        /// <value>
        /// Is always represented in UTC time zone (Coordinated Universal Time).
        /// </value>
        public DateTime StartTime
        {
            get { return this.startTime; }
        }

        /// <summary>
        /// Gets the time when the execution was completed.
        /// </summary>
        /// <value>
        /// Is always represented in UTC time zone (Coordinated Universal Time).
        /// Returns StartTime if the execution was not completed.
        /// </value>
        public DateTime CompleteTime
        {
            get { return this.completeTime; }
        }

        /// <summary>
        /// Gets the target object.
        /// </summary>
        /// <value>
        /// The target object.
        /// </value>
        public OperationTargetObject TargetObject
        {
            get { return this.targetObject; }
        }

        /// <summary>
        /// Gets the name of the application that issues the command.
        /// </summary>
        /// <value>
        /// The name of the application that issues the command.
        /// </value>
        public string Sender
        {
            get { return this.sender; }
        }


        /// <summary>
        /// Gets the operation type names. For example, creation, modification, logon, password modification etc.
        /// </summary>
        /// <value>
        /// The operation type names.
        /// </value>
        public string[] OperationTypeNames
        {
            // The array is returned directly, so callers can change its elements.
            get { return this.operationTypeNames; }
        }

        /// <summary>
        /// Gets the operation execution log.
        /// </summary>
        /// <value>
        /// The operation execution log.
        /// </value>
        public ReadOnlyCollection<OperationResultMessage> ExecutionLog
        {
            get { return this.executionLog; }
        }
    }
}
