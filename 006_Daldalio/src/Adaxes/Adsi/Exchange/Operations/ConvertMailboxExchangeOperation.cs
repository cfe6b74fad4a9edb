/*
 * Converts a target's mailbox to the regular, shared, room or equipment type chosen at
 * construction. The constructor refuses linked-mailbox master accounts. Execute first makes sure
 * the remote recipient type attribute of an unlinked object carries the user-proxy and mailbox
 * flags, then leaves the conversion itself to the base operation. ToString picks a message
 * template by the chosen type.
 */
using System.Globalization;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    internal class ConvertMailboxExchangeOperation : MailboxOperation
    {
        private readonly ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxType;

        public ConvertMailboxExchangeOperation(IAdmObject targetObject, ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxType) :
            base(targetObject)
        {
            // NOTE: MBX is doomed with master account
            if (RecipientInfo.RecipientType == ExchangeRecipientType.LinkedMailboxMasterAccount)
            {
                // RecipientInfo comes from the base class, which already holds the target once
                // base(targetObject) has run, so this check happens before any field is set.
                throw new DirectoryComException(
                    AdsiStrings.ErrorConvertMailboxOperationNotSupportedMasterAccount,
                    ComHresult.FromWin32(8245));
            }
            this.mailboxType = mailboxType;
        }

        public ADM_MAILBOXTYPEFORCONVERSION_ENUM MailboxType
        {
            get
            {
                return this.mailboxType;
            }
        }

        public override void Execute()
        {
            // For an Azure AD recipient the flags go to its on-premises sync source instead. That
            // lookup can give null, and then the flag update is skipped but base.Execute still
            // runs.
            IAdmObject unlinkTarget = this.PureRecipient.DirectoryType == Directory.DirectoryType.AzureAD ?
                PureRecipient.GetOnPremiseSyncSource(false) :
                PureRecipient;

            if (unlinkTarget != null)
            {
                long enumValue = AdmExchangeHelper.GetLargeIntegerValue(unlinkTarget, Ldap.AttributeNames.MsExchRemoteRecipientType);

                // Only an unlinked object is touched, and missing flags are OR-ed in. For example,
                // a value with the unlinked and mailbox bits but no user-proxy bit gains the
                // user-proxy bit.
                if ((enumValue & (int)ADM_REMOTERECIPIENTTYPE_ENUM.ADM_REMOTE_STATE_UNLINKED) != 0)
                {
                    bool hasUserProxyFlag = ((enumValue & (int)ADM_REMOTERECIPIENTTYPE_ENUM.ADM_REMOTE_TYPE_USERPROXY) != 0);
                    if (!hasUserProxyFlag)
                    {
                        enumValue |= (int)ADM_REMOTERECIPIENTTYPE_ENUM.ADM_REMOTE_TYPE_USERPROXY;
                    }

                    bool hasMailboxFlag = ((enumValue & (int)ADM_REMOTERECIPIENTTYPE_ENUM.ADM_REMOTE_TYPE_MAILBOX) != 0);
                    if (!hasMailboxFlag)
                    {
                        enumValue |= (int)ADM_REMOTERECIPIENTTYPE_ENUM.ADM_REMOTE_TYPE_MAILBOX;
                    }

                    // Put and SetInfo run only when a flag was actually added, so an object that
                    // already has both flags gets no directory write.
                    if ((!hasUserProxyFlag) || (!hasMailboxFlag))
                    {
                        AdsLargeInteger lintValue = new AdsLargeInteger(enumValue);
                        unlinkTarget.Put(Ldap.AttributeNames.MsExchRemoteRecipientType, lintValue);
                        unlinkTarget.SetInfo();
                    }
                }
            }

            // The attribute change is committed with SetInfo before the base conversion runs.
            base.Execute();
        }

        public override string ToString()
        {
            string actionName;

            switch (this.mailboxType)
            {
                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_REGULAR:
                    actionName = ActionNameTemplates.ConvertToRegularMailboxPresentCapitalized;
                    break;

                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_SHARED:
                    actionName = ActionNameTemplates.ConvertToSharedMailboxPresentCapitalized;
                    break;

                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_ROOM:
                    actionName = ActionNameTemplates.ConvertToRoomMailboxPresentCapitalized;
                    break;

                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_EQUIPMENT:
                    actionName = ActionNameTemplates.ConvertToEquipmentrMailboxPresentCapitalized;
                    break;

                // Any other mailbox type gives null instead of a message.
                default:
                    return null;
            }

            return string.Format(CultureInfo.CurrentCulture, actionName, BuildTargetObjectDisplayName());
        }
    }
}
