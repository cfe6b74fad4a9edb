/*
 * Deletes the mailbox of a directory object through its Exchange mailbox operations. This runs
 * only after the host application settings for mailbox deletion allow it. The operation returns
 * the deletion's result unchanged.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Operations
{
    /// <summary>
    /// Performs :ref:`delete-mailbox` operation.
    /// </summary>
    [ServiceRegistration]
    public class DeleteMailboxOperation : OperationExecution.DirectoryRequestOperation<DeleteMailboxRequest>
    {
        public DeleteMailboxOperation(DeleteMailboxRequest request) : base(request)
        {
        }

        protected override void EnsureOperationIsAllowed()
        {
            EnsureOperationIsAllowed(this.Context.HostAppOperationsSettings.DeleteMailbox);
        }

        protected override Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
        {
            ArgumentNullException.ThrowIfNull(obj);
            // Throws if the object does not support the mailbox operations interface.
            var mailboxOps = obj.As<IExchangeMailboxOps>();
            return mailboxOps.DeleteMailbox();
        }
    }
}
