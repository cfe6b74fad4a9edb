/*
 * Starts a mailbox move once the host application's MoveMailbox setting allows it. It hands the
 * request's primary and archive databases and its bad and large item limits to the mailbox's
 * Exchange operations.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Operations
{
    [ServiceRegistration]
    public class MoveMailboxOperation : OperationExecution.DirectoryRequestOperation<MoveMailboxRequest>
    {
        public MoveMailboxOperation(MoveMailboxRequest request) : base(request)
        {
        }

        protected override void EnsureOperationIsAllowed()
        {
            EnsureOperationIsAllowed(this.Context.HostAppOperationsSettings.MoveMailbox);
        }

        protected override Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
        {
            ArgumentNullException.ThrowIfNull(obj);
            var param = this.Request.MoveMailboxParameters;
            // The task is returned without awaiting, so the operation's result is exactly what
            // CreateMoveMailboxRequest yields.
            return obj.As<IExchangeMailboxOps>().CreateMoveMailboxRequest(param.PrimaryDB, param.ArchiveDB,
                param.BadItemLimit, param.LargeItemLimit);
        }
    }
}
