/*
 * Two enumerations: the kinds of Exchange configuration object that can be queried, and whether
 * such an object is identified by its GUID or by its name.
 */
using System.Text.Json.Serialization;
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    public enum ExchangeConfigurationObjectType
    {
        ManagedFolderMailboxPolicy,
        OwaMailboxPolicy,
        SharingPolicy,
        ExpansionServer,
        UMDialPlan,
        ActiveSyncMailboxPolicy,
        MobileDeviceMailboxPolicy,
        UMMailboxPolicy,
        RoleAssignmentPolicy,
        AddressBookPolicy,
        RetentionPolicy,
        MailboxDatabase
    }

    public enum ExchangeConfigObjectIdType
    {
        Guid,
        Name,
    }
}
