/*
 * Translates an ExchangeRecipientInfo into the interop enums and flags that describe a recipient:
 * its general recipient kind, where it lives, its specific mailbox kind, and two yes/no checks.
 * Each method treats a null info as the empty case (NONE or false), so callers can pass a lookup
 * result that found no Exchange data. The mail-enabled and mailbox-enabled type lists are repeated
 * across several methods, so adding a recipient type means updating every switch.
 */
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange;

internal static class ExchangeRecipientInfoExtensions
{
    public static ADM_EXCHANGERECIPIENTTYPE_ENUM ToAdmRecipientType(this ExchangeRecipientInfo recipientInfo)
    {
        if (recipientInfo == null)
        {
            return ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_NONE;
        }

        // The four mail-enabled types here match the list in IsMailEnabled, and the eight mailbox
        // types below match IsMailboxEnabled.
        switch (recipientInfo.RecipientType)
        {
        case ExchangeRecipientType.None:
            return ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_NONE;

        case ExchangeRecipientType.MailGroup:
        case ExchangeRecipientType.UnifiedGroup:
        case ExchangeRecipientType.MailUser:
        case ExchangeRecipientType.MailContact:
            return ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILENABLED;

        case ExchangeRecipientType.UserMailbox:
        case ExchangeRecipientType.SharedMailbox:
        case ExchangeRecipientType.RoomMailbox:
        case ExchangeRecipientType.EquipmentMailbox:
        case ExchangeRecipientType.LinkedMailbox:
        case ExchangeRecipientType.LinkedMailboxMasterAccount:
        case ExchangeRecipientType.PublicFolderMailbox:
        case ExchangeRecipientType.SystemMailbox:
            return ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILBOXENABLED;

        // A type value outside both lists is reported as CORRUPTED rather than NONE, unlike
        // ToAdmMailboxType, which falls back to NONE.
        default:
            return ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_CORRUPTED;
        }
    }

    /// <summary>
    /// Gives NONE for a null info or for type None before anything else is read.
    /// </summary>
    public static ADM_EXCHANGERECIPIENTLOCATION_ENUM ToAdmRecipientLocation(this ExchangeRecipientInfo recipientInfo)
    {
        if (recipientInfo == null || recipientInfo.RecipientType == ExchangeRecipientType.None)
        {
            return ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_NONE;
        }

        // This check runs before the organization is read, so a master-account recipient reports
        // MASTERACCOUNT whatever its organization's location.
        if (recipientInfo.RecipientType == ExchangeRecipientType.LinkedMailboxMasterAccount)
        {
            return ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_MASTERACCOUNT;
        }

        // Organization is dereferenced here, so it must be set for every recipient type other than
        // None and LinkedMailboxMasterAccount; any location other than ExchangeOnline counts as
        // on-premises.
        if (recipientInfo.Organization.Location == ExchangeLocation.ExchangeOnline)
        {
            return ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_EXCHANGEONLINE;
        }

        return ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_ONPREMISE;
    }

    /// <summary>
    /// Names the specific mailbox kind; every non-mailbox type, None and any unlisted value give
    /// NONE.
    /// </summary>
    public static ADM_EXCHANGE_MAILBOXTYPE_ENUM ToAdmMailboxType(this ExchangeRecipientInfo recipientInfo)
    {
        if (recipientInfo == null)
        {
            return ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_NONE;
        }

        switch (recipientInfo.RecipientType)
        {
        case ExchangeRecipientType.None:
        case ExchangeRecipientType.MailGroup:
        case ExchangeRecipientType.UnifiedGroup:
        case ExchangeRecipientType.MailUser:
        case ExchangeRecipientType.MailContact:
            return ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_NONE;

        case ExchangeRecipientType.UserMailbox:
        // LinkedMailboxMasterAccount reports the same USER kind as an ordinary user mailbox; only
        // LinkedMailbox reports LINKED.
        case ExchangeRecipientType.LinkedMailboxMasterAccount:
            return ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_USER;

        case ExchangeRecipientType.SharedMailbox:
            return ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_SHARED;

        case ExchangeRecipientType.RoomMailbox:
            return ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_ROOM;

        case ExchangeRecipientType.EquipmentMailbox:
            return ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_EQUIPMENT;

        case ExchangeRecipientType.LinkedMailbox:
            return ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_LINKED;

        case ExchangeRecipientType.PublicFolderMailbox:
            return ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_PUBLICFOLDER;

        case ExchangeRecipientType.SystemMailbox:
            return ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_SYSTEM;

        default:
            return ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_NONE;
        }
    }

    /// <summary>
    /// True for exactly the eight types that ToAdmRecipientType maps to MAILBOXENABLED; None and
    /// unknown values give false.
    /// </summary>
    public static bool IsMailboxEnabled(this ExchangeRecipientInfo recipientInfo)
    {
        if (recipientInfo == null)
        {
            return false;
        }

        switch (recipientInfo.RecipientType)
        {
        case ExchangeRecipientType.UserMailbox:
        case ExchangeRecipientType.SharedMailbox:
        case ExchangeRecipientType.RoomMailbox:
        case ExchangeRecipientType.EquipmentMailbox:
        case ExchangeRecipientType.LinkedMailbox:
        case ExchangeRecipientType.LinkedMailboxMasterAccount:
        case ExchangeRecipientType.PublicFolderMailbox:
        case ExchangeRecipientType.SystemMailbox:
            return true;

        default:
            return false;
        }
    }

    /// <summary>
    /// True for exactly the four types that ToAdmRecipientType maps to MAILENABLED, so no type is
    /// both mail-enabled and mailbox-enabled.
    /// </summary>
    public static bool IsMailEnabled(this ExchangeRecipientInfo recipientInfo)
    {
        if (recipientInfo == null)
        {
            return false;
        }

        switch (recipientInfo.RecipientType)
        {
        case ExchangeRecipientType.MailGroup:
        case ExchangeRecipientType.UnifiedGroup:
        case ExchangeRecipientType.MailUser:
        case ExchangeRecipientType.MailContact:
            return true;

        default:
            return false;
        }
    }
}
