/*
 * Base for operations that run one command against a parent pipelined object. Execute purges a
 * bound object's property list and asks the subclass for a command. A null command is recorded as
 * a successful no-op. A failure while building it is recorded as failed, with one error log entry,
 * and then rethrown. Otherwise the parent's pending reason is attached, value references are
 * optionally resolved, and the command is processed and handed to ProcessResult. A finally block
 * then rebuilds OperationInfo from the command's state and log. Subclasses supply the command, the
 * fallback name and, if needed, ProcessResult.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary> The class defines an interface of a pipelined object operation. </summary>
    /// 
    public abstract class PipelinedObjectOperation
    {
        #region Internal variables

        private readonly AdmObjectPipelined parentObject;
        /// <summary>
        /// Null until Execute runs; each call to Execute replaces it with a new instance.
        /// </summary>
        private AdmOperationInfo operationInfo;

        #endregion

        /// <summary>
        /// Gives the operation name when no command exists, which happens when CreateCommand
        /// returns null or throws.
        /// </summary>
        protected abstract string BuildOperationNameWithoutCommand();
        /// <summary>
        /// Returning null means there is nothing to do, and Execute records a no-op.
        /// </summary>
        protected abstract ICommand CreateCommand(bool resolveValueRefs);

        protected PipelinedObjectOperation(AdmObjectPipelined parentObject)
        {
            if (parentObject == null)
            {
                throw new ArgumentNullException("parentObject");
            }
            this.parentObject = parentObject;
        }

        public AdmOperationInfo OperationInfo
        {
            get { return operationInfo; }
        }

        protected AdmObjectPipelined ParentObject
        {
            get { return parentObject; }
        }

        /// <summary> The ObjectName, formatted for use in OperationInfo.
        /// </summary>
        protected string ObjectNameForOperationName
        {
            get
            {
                return ObjectNameHelper.GetObjectName(
                                    ParentObject.AsNonPipelined(),
                                    (ObjectNameFormattingOptions.IncludeParentPath
                                        | ObjectNameFormattingOptions.None
                                        | ObjectNameFormattingOptions.SurroundWithEnclosingSymbols));
            }
        }

        /// <summary> Execute the operation. Sets the operation info.
        /// </summary>
        /// <param name="resolveValueRefs"> Indicates whether the $Ref$
        /// expressions should be resolved before the command is executed. </param>
        /// <exception cref="System.Runtime.InteropServices.COMException">
        /// An error occurs while executing the command.
        /// </exception>
        public virtual void Execute(bool resolveValueRefs)
        {
            // The cached property list is purged only for a bound object, and this happens before
            // CreateCommand runs.
            if (ParentObject.NonPipelinedObject.ObjectInfo.Bound)
            {
                ParentObject.NonPipelinedObject.PropertyList.PurgePropertyList();
            }

            ICommand command;
            try
            {
                command = CreateCommand(resolveValueRefs);
                if (command == null)
                {
                    // No command is executed, yet the info is marked successful and flagged Noop.
                    operationInfo = new AdmOperationInfo(BuildOperationName(null), GetOperationInfoAffectedObject(), true)
                    {
                        Noop = true,
                    };
                    return;
                }

                if (ParentObject.NextOperationReason != null)
                {
                    // The reason is copied onto the action. NextOperationReason itself is left as
                    // it is.
                    command.Action.SetOperationReason(ParentObject.NextOperationReason);
                }
            }
            catch (Exception exception)
            {
                // Exceptions from CreateCommand or SetOperationReason land here. They become a
                // failed OperationInfo carrying the exception's HResult and message, and are then
                // rethrown.
                operationInfo = new AdmOperationInfo(BuildOperationName(null), GetOperationInfoAffectedObject(), false);
                var logEntry = new AdmExecutionLogEntry(
                    ExceptionHelper.ExtractHResult(exception),
                    MessageType.Error,
                    exception.Message,
                    null);

                operationInfo.ExecutionLog.Add(logEntry);

                throw;
            }

            if (resolveValueRefs)
            {
                // Any warnings produced here are added to the command's execution log, and the
                // finally block below copies them into OperationInfo.
                ResolveValueReferences(command);
            }

            try
            {
                PipelineProcessor.ProcessCommand(command, true);
                ProcessResult(command);
            }
            finally
            {
                // Runs even when ProcessCommand or ProcessResult throws. Success is judged only by
                // whether ExecutionStage reached Executed.
                operationInfo = new AdmOperationInfo(
                    BuildOperationName(command),
                    GetOperationInfoAffectedObject(),
                    command.ExecutionStage == CommandExecutionStage.Executed);
                command.ExecutionLog.CopyTo(operationInfo.ExecutionLog);
            }
        }

        /// <summary>
        /// The command's action must implement IValueReferenceHolder, otherwise an
        /// InvalidCastException is thrown. Resolution errors are logged under the action's
        /// operation name and rethrown. Any returned warnings become Warning entries in the
        /// command's execution log.
        /// </summary>
        protected static void ResolveValueReferences(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            var valueReferenceHolder = command.Action as IValueReferenceHolder;
            if (valueReferenceHolder == null)
            {
                throw new InvalidCastException(string.Format(
                    CultureInfo.CurrentCulture,
                    Adaxes.Resources.Strings.ErrorInvalidCastTemplate,
                    command.Action.GetType(),
                    typeof(IValueReferenceHolder)));
            }

            string[] warnings;
            try
            {
                valueReferenceHolder.ResolveContainedValueReferences(command.TargetObject, null, out warnings);
            }
            catch (System.Exception e)
            {
                string operationName = command.Action.GetOperationName(
                    command.TargetObject, ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_NONE);
                Logger.Log(
                    2209,
                    operationName,
                    new LogMessageOptions() { Exception = e });
                throw;
            }

            if (warnings != null && warnings.Length > 0)
            {
                foreach (string message in warnings)
                {
                    command.ExecutionLog.Add(
                        new AdmExecutionLogEntry(
                            1,
                            MessageType.Warning,
                            message,
                            null));
                }
            }
        }

        /// <summary>
        /// Overridable; by default it reports the parent object's ADsPath.
        /// </summary>
        protected virtual string GetOperationInfoAffectedObject()
        {
            return parentObject.ADsPath;
        }

        /// <summary>
        /// Uses the command's own text when a command exists, and otherwise the subclass-built
        /// name.
        /// </summary>
        protected string BuildOperationName(ICommand command)
        {
            if (command != null)
            {
                return command.ToString();
            }
            else
            {
                return BuildOperationNameWithoutCommand();
            }
        }

        /// <summary>
        /// Hook that runs after the command has been processed without an exception; the default
        /// does nothing.
        /// </summary>
        protected virtual void ProcessResult(ICommand command)
        {
        }
    }
}
