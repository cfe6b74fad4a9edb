/*
 * Lets COM callers reach the statistics object by running its report calls through the command
 * pipeline rather than calling it directly. GetReport and ResetReportCache each create a
 * PssReportOperation tagged with an operation kind and report type, then pass it to
 * ExecuteOperation. The operation turns a PasswordSelfServiceReportAction into a client-sent
 * command and, for a get, copies the command's result afterward. ResultReport is therefore read
 * only after ExecuteOperation returns.
 */
using System.Runtime.InteropServices;

using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.PasswordSelfService
{
    [ComVisible(true)]
    public class AdmPasswordSelfServiceStatisticsPipelined : AdmContainerPipelined,
        IAdmPasswordSelfServiceStatistics
    {
        /// <summary>
        /// Serves both public methods; reportOperation selects the name shown and whether a result
        /// is kept.
        /// </summary>
        private class PssReportOperation : PipelinedObjectOperation
        {
            public PssReportOperation(
                AdmObjectPipelined parentObject, ADM_PSSREPORTOPERATION_ENUM reportOperation,
                ADM_PSSREPORTTYPE_ENUM reportType
            )
                : base(parentObject)
            {
                this.reportOperation = reportOperation;

                this.reportType = reportType;
            }

            /// <summary>
            /// An operation value other than get or reset yields the not-available string instead
            /// of throwing.
            /// </summary>
            protected override string BuildOperationNameWithoutCommand()
            {
                switch (reportOperation)
                {
                    case ADM_PSSREPORTOPERATION_ENUM.ADM_PSSREPORTOPERATION_GETREPORT:
                        return ActionNameTemplates.GetPssReportPresentGeneralCapitalized;
                    case ADM_PSSREPORTOPERATION_ENUM.ADM_PSSREPORTOPERATION_RESETCACHE:
                        return ActionNameTemplates.ResetPssReportCachePresentGeneralCapitalized;
                    default:
                        return Strings.NotAvailable;
                }
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                // Runs before the action is built, so a failure here stops command creation.
                ParentObject.NonPipelinedObject.EnsureObjectIsNotFastBound();

                // A single action type carries both the operation kind and the report type, so get
                // and reset differ only in these two values; false is passed as the constructor's
                // second argument.
                PasswordSelfServiceReportAction action =
                    new PasswordSelfServiceReportAction(ParentObject.ObjectInfo.ClientContext, false)
                    {
                        ReportOperation = reportOperation,
                        ReportType = reportType
                    };

                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client,
                    ParentObject.ObjectInfo.ClientContext);
            }

            protected override void ProcessResult(ICommand command)
            {
                // A null command is rejected before base processing, with the parameter named in
                // the exception.
                if (command == null)
                {
                    throw new ArgumentNullException("command");
                }

                // Base processing runs first. Only a get then casts the result to the report
                // interface, and a result of another type raises an invalid cast here.
                base.ProcessResult(command);

                if (reportOperation == ADM_PSSREPORTOPERATION_ENUM.ADM_PSSREPORTOPERATION_GETREPORT)
                {
                    resultReport = (IAdmPasswordSelfServiceReport)command.Result;
                }
            }

            public IAdmPasswordSelfServiceReport ResultReport
            {
                get { return resultReport; }
            }

            private readonly ADM_PSSREPORTOPERATION_ENUM reportOperation;
            private readonly ADM_PSSREPORTTYPE_ENUM reportType;
            /// <summary>
            /// Stays null for a reset and until a get has been processed.
            /// </summary>
            private IAdmPasswordSelfServiceReport resultReport;
        }

        public AdmPasswordSelfServiceStatisticsPipelined(AdmPasswordSelfServiceStatistics nonPipelinedObject) :
            base(nonPipelinedObject)
        {
        }

        #region IAdmPasswordSelfServiceStatistics Members

        public IAdmPasswordSelfServiceReport GetReport(ADM_PSSREPORTTYPE_ENUM reportTypeArg)
        {
            PssReportOperation operation =
                new PssReportOperation(this, ADM_PSSREPORTOPERATION_ENUM.ADM_PSSREPORTOPERATION_GETREPORT, reportTypeArg);

            // The report is read only after execution returns, since ProcessResult fills it in.
            ExecuteOperation(operation, false);

            return operation.ResultReport;
        }

        public void ResetReportCache(ADM_PSSREPORTTYPE_ENUM reportTypeArg)
        {
            PssReportOperation operation =
                new PssReportOperation(this, ADM_PSSREPORTOPERATION_ENUM.ADM_PSSREPORTOPERATION_RESETCACHE,
                reportTypeArg);

            // Nothing is returned; for a reset, ProcessResult keeps no result.
            ExecuteOperation(operation, false);
        }

        #endregion
    }
}
