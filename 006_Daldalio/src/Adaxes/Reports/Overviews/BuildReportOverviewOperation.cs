/*
 * Wraps a build-report-overview action as a pipelined operation on a parent object. CreateCommand
 * turns the action into a client-sent command for the parent's non-pipelined object, and
 * ProcessResult stores the command result as the builder that OverviewBuilder returns once the
 * operation has run.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;

namespace Daldalio.Adaxes.Reports.Overviews
{
    internal sealed class BuildReportOverviewOperation : PipelinedObjectOperation
    {
        private IAdmReportOverviewBuilder overviewBuilder;

        public BuildReportOverviewOperation(AdmObjectPipelined parentObject) : base(parentObject)
        {
        }

        public IAdmReportOverviewBuilder OverviewBuilder
        {
            get
            {
                return overviewBuilder;
            }
        }

        protected override string BuildOperationNameWithoutCommand()
        {
            return BuildOperationName(CreateCommand(false));
        }

        protected override ICommand CreateCommand(bool resolveValueRefs)
        {
            return new BuildReportOverviewAction(ParentObject.ObjectInfo.ClientContext, false)
                .ToCommand(ParentObject.NonPipelinedObject, CommandPipeline.CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
        }

        protected override void ProcessResult(ICommand command)
        {
            if (command == null)
            {
                throw new System.ArgumentNullException("command");
            }

            // The cast throws InvalidCastException if the result is some other type; a null result
            // leaves OverviewBuilder null.
            overviewBuilder = (IAdmReportOverviewBuilder)command.Result;
        }
    }
}
