/*
 * Pipelined form of the modification log object, which gets its log by running a read-log command
 * instead of reading the database directly. The start and end dates set here are kept only
 * locally. Each read of Log runs a ReadModificationLogOperation, which binds to the inspected
 * object and requests its modification log. The returned object then receives these dates before
 * its Log is returned.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Logging
{
    [ComVisible(true)]
    public class AdmModificationLogPipelined : AdmContainerPipelined, IAdmModificationLog
    {
        public AdmModificationLogPipelined(AdmModificationLog nonPipelinedObject)
            : base(nonPipelinedObject)
        {}
                
        #region IAdmModificationLog Members

        /// <summary>
        /// The dates are not sent with the read command; GetLog copies them onto the returned
        /// object.
        /// </summary>
        public DateTime StartDateTime
        {
            get { return LogRequestParams.StartDateTime; }
            set { LogRequestParams.StartDateTime = value; }
        }

        public DateTime EndDateTime
        {
            get { return LogRequestParams.EndDateTime; }
            set { LogRequestParams.EndDateTime = value; }
        }

        public IAdmLog Log
        {
            get { return GetLog(); }
        }

        #endregion

        #region Private

        private LogRequestParams LogRequestParams
        {
            get { return logRequestParams ?? (logRequestParams = new LogRequestParams()); }
        }

        /// <summary>
        /// Each call runs a new operation and yields null when the command produces no result. If
        /// the result is an AdmModificationLog, setting its dates marks its parameters modified, so
        /// its Log getter builds an AdmLog with these dates.
        /// </summary>
        private IAdmLog GetLog()
        {
            var readModLogOp = new ReadModificationLogOperation(this);
            ExecuteOperation(readModLogOp, false);
            if (readModLogOp.Result == null)
                return null;
            readModLogOp.Result.StartDateTime = this.LogRequestParams.StartDateTime;
            readModLogOp.Result.EndDateTime = this.LogRequestParams.EndDateTime;
            return readModLogOp.Result.Log;
        }

        #region ReadModificationLogOperation

        private sealed class ReadModificationLogOperation : PipelinedObjectOperation
        {
            public ReadModificationLogOperation(AdmObjectPipelined parentObject)
                : base(parentObject)
            {}

            public IAdmModificationLog Result
            {
                get { return result; }
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Resources.ActionNameTemplates.ReadModificationLogPresentSpecific,
                    ObjectNameForOperationName);
            }

            /// <summary>
            /// The command targets the inspected object, found from the GUID bytes stored on the
            /// non-pipelined object, not this log object. It is a modification-log read sent as the
            /// client.
            /// </summary>
            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var adab = AdmObjectBinder.BindToObject(
                    new Guid((byte[])ParentObject.NonPipelinedObject.Get("adm-InspectedObjectGuid")),
                    ParentObject.ObjectInfo.ClientContext,
                    false, null);
                return new ReadLogAction(ParentObject.ObjectInfo.ClientContext, false)
                {
                    LogType = ADM_LOG_TYPE_ENUM.ADM_LOG_TYPE_MODIFICATIONLOG
                }.ToCommand(adab, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }

            /// <summary>
            /// A null command result stays null; a result of any other type throws
            /// InvalidCastException.
            /// </summary>
            protected override void ProcessResult(ICommand command)
            {
                if (command == null)
                    throw new ArgumentNullException("command");
				object commandResult = command.Result;
                result = (IAdmModificationLog)commandResult;
            }
            #region Private data
            private IAdmModificationLog result;
            #endregion
        }
        #endregion

        #region Private data
        /// <summary>
        /// Separate from the non-pipelined object's parameters; only this instance's date setters
        /// change it.
        /// </summary>
        private LogRequestParams logRequestParams;
        #endregion

        #endregion
    }
}
