/*
 * Submits a mailbox move request for each target object of a multi-object pending operation. The
 * primary database path, archive database path, and bad and large item limits are fixed at
 * construction. ExecuteOperation binds the object and checks that it supports the move-mailbox
 * interface. It then hands the parameters to AdsiHelper.CreateMoveMailboxRequest and returns that
 * result unchanged.
 */
using System;
using System.Collections;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
    public class MoveMailboxPendingOperation : MultipleObjectsPendingOperation
    {
        private string primaryDBPath;
        private string archiveDBPath;
        private int badItemLimit;
        private int largeItemLimit;

        public MoveMailboxPendingOperation(
            string primaryDBPath,
            string archiveDBPath,
            int badItemLimit,
            int largeItemLimit,
            IEnumerable targetObjects,
            IHttpContext context,
            PendingOperationStatus status)
            : base(targetObjects, context, status)
        {
            this.primaryDBPath = primaryDBPath;
            this.archiveDBPath = archiveDBPath;
            this.badItemLimit = badItemLimit;
            this.largeItemLimit = largeItemLimit;
        }

        /// <inheritdoc />
        protected override OperationResult ExecuteOperation(OperationInfo operationInfo)
        {
            if (operationInfo == null)
            {
                throw new ArgumentNullException("operationInfo");
            }

            DirectoryObjectInfo targetObject = (DirectoryObjectInfo)operationInfo.TargetObject;
            IAdmTop targetAdmObject = AdmObjectFactory.GetObject<IAdmTop>(targetObject.Path, Context, 0);

            IAdmMoveExchangeMailboxOps mailboxOps;

            // The cast and the ping both sit inside the try. Any exception from either is treated
            // as the feature not being supported and is returned as an error result rather than
            // thrown.
            try
            {
                mailboxOps = (IAdmMoveExchangeMailboxOps)targetAdmObject;
                mailboxOps.PingIAdmMoveExchangeMailboxOps();
            }
            catch(Exception)
            {
                var exception = FeatureNotSupportedException.Create(Context);
                return OperationResult.CreateErrorOperationResult(exception, null);
            }

            string operationName;
            return AdsiHelper.CreateMoveMailboxRequest(mailboxOps, primaryDBPath, archiveDBPath, badItemLimit, largeItemLimit, out operationName);
        }
    }
}
