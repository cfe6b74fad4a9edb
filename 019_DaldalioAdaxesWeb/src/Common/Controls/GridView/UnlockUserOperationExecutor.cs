/*
 * Unlocks user accounts through the shared user-operation executor. It supplies the status text,
 * the operation name template and the unlock call for each user.
 */
#region


using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

#endregion

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    public class UnlockUserOperationExecutor : BaseUserOperationExecutor
    {
        public override string StatusMessage
        {
            get { return Strings.UnlockingAccounts; }
        }

        protected override string OperationNameTemplate
        {
            get { return Strings.UnlockTemplate; }
        }

        protected override OperationResult ExecuteUserOperation(IAdmUser user)
        {
            string logonMessage;

            // The logon message from UnlockAccount is discarded; only the OperationResult goes
            // back to the base class.
            return AdsiHelper.UnlockAccount((IAdmTop)user, out logonMessage);
        }
    }
}
