/*
 * Identifies one allowed operation by a string name, and subclasses attach operation-specific
 * data. The constants hold the names that this base and its subclasses pass in. Equality depends
 * only on the runtime type and the exact name, never on subclass data. So two
 * ModifyObjectOperationInfo instances with different property arrays compare equal, and a set
 * keeps only one of them.
 */
using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.AllowedOperations
{
    public class DirectoryObjectOperationInfo
    {
        internal const string ModifyMembers = "modifyMembers";
        internal const string ModifyMembership = "modifyMembership";
        internal const string ChangePassword = "changePassword";
        internal const string CopyObject = "copy";
        internal const string CreateObject = "create";
        internal const string CreateMailbox = "createMailbox";
        internal const string MoveMailbox = "moveMailbox";
        internal const string DeleteObject = "delete";
        internal const string DeleteEmailAddress = "deleteEmailAddress";
        internal const string DeleteMailbox = "deleteMailbox";
        internal const string ConvertMailbox = "convertMailbox";
        internal const string ModifyAccountStatus = "modifyAccountStatus";
        internal const string EnableEmailAddress = "enableEmailAddress";
        internal const string ModifyExchangeProperties = "modifyExchangeProperties";
        internal const string ModifyObject = "modify";
        internal const string ModifyUserAdvancedParams = "modifyUserAdvancedParams";
        internal const string ResetPassword = "resetPassword";
        internal const string UnlockAccount = "unlockAccount";
        internal const string SendSms = "sendSms";
        internal const string ResetAccount = "resetAccount";
        internal const string Rename = "rename";
        internal const string Move = "move";
        internal const string CustomCommand = "customCommand";
        internal const string RestoreDeletedObject = "restoreDeletedObject";
        internal const string ResetMultifactorAuthentication = "resetMultifactorAuthentication";

        /// <summary>
        /// Approval action names, added as plain base instances by the controller's
        /// approval-request helper.
        /// </summary>
        internal const string ApprovalApprove = "approvalApprove";
        internal const string ApprovalDeny = "approvalDeny";
        internal const string ApprovalCancel = "approvalCancel";
        internal const string ApprovalManageApprovers = "approvalManageApprovers";
        internal const string ApprovalResendNotifications = "approvalResendNotifications";

        private readonly string operationName;

        public DirectoryObjectOperationInfo(string operationName)
        {
            // A null or empty name is rejected, so every instance has a non-empty name.
            ExceptionHelper.ThrowIfNullOrEmpty(operationName, nameof(operationName));
            this.operationName = operationName;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact runtime type must match, so a plain instance named modify is not equal to
            // a ModifyObjectOperationInfo.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            var item = (DirectoryObjectOperationInfo)obj;
            // The comparison is ordinal and case-sensitive, so Modify and modify differ.
            return StringComparer.Ordinal.Equals(this.operationName, item.operationName);
        }

        public override int GetHashCode()
        {
            // The hash uses the same ordinal comparer as Equals, so equal instances hash alike in
            // sets and dictionaries.
            return StringComparer.Ordinal.GetHashCode(this.operationName);
        }

        public string OperationName
        {
            get { return operationName; }
        }
    }
}
