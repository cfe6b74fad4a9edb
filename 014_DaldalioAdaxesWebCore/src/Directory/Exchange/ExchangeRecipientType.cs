using System.IO;
using System.Security.Principal;

using Daldalio.Adaxes.Ldap;


namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
    /// <summary>
    /// Lists the kinds of mail recipient a directory object can be; None means the object is not a
    /// recipient at all.
    /// </summary>
    public enum ExchangeRecipientType
    {
        None,

        MailGroup,

        // This type of mail group whose members can share group mailbox services and Microsoft SharePoint Server team sites.
        UnifiedGroup,

        MailUser,
        MailContact,

        /// <summary>
        /// Mailbox kinds run from UserMailbox to EquipmentMailbox; the other members are recipients
        /// without a mailbox of their own.
        /// </summary>
        UserMailbox,

        // Shared mailbox is a mailbox that is not associated with a primary user.
        SharedMailbox,

        RoomMailbox,
        EquipmentMailbox,

        LinkedMailbox,
        LinkedMailboxMasterAccount,

        PublicFolderMailbox,
        SystemMailbox,

        DynamicDL,
        MailboxPlan,
    }
}
