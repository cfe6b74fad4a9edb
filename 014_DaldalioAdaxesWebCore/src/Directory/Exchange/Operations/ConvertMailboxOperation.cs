/*
 * Converts the mailbox of a directory object to the type named in the request. Before that it
 * checks that the host application settings allow both the convert operation and that target type.
 * The result of the conversion is returned unchanged.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Operations
{
    /// <summary>
    /// Performs :ref:`convert-mailbox` operation.
    /// </summary>
    [ServiceRegistration]
    public class ConvertMailboxOperation : OperationExecution.DirectoryRequestOperation<ConvertMailboxRequest>
    {
        public ConvertMailboxOperation(ConvertMailboxRequest request) : base(request)
        {
        }

        protected override void EnsureOperationIsAllowed()
        {
            EnsureOperationIsAllowed(Context.HostAppOperationsSettings.ConvertMailbox);
            // Even with the operation enabled, a target type outside the allowed set is rejected
            // with ActionNotAllowedException.
            if (!Context.HostAppOperationsSettings.ConvertMailbox.IsAllowedType(Request.ConvertTo))
                throw new ActionNotAllowedException();
        }

        protected override Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
        {
            ArgumentNullException.ThrowIfNull(obj);
            var mailboxOps = obj.As<IExchangeMailboxOps>();
            return mailboxOps.ConvertMailbox(Request.ConvertTo);
        }
    }
}
