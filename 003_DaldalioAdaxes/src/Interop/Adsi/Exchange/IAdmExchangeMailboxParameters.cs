using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Cache;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// COM visible interface for mail parameters container for mailbox
    /// </summary>    
    [ComVisible(true)]
    [Guid("5C00788D-F966-442C-93C0-78090A8212C3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxParameters :
        IAdmExchangeMailParameters,
        IAdmExchangeParametersContainer
    {
        /// <summary>
        /// Mailbox AutoReply settings.
        /// </summary>
        IAdmExchangeMailboxAutoReplyConfiguration AutoReplyConfiguration { get; set; }


        /// <summary>
        /// Whether modification to <see cref="AutoReplyConfiguration"/> parameter is enabled.
        /// </summary>
        bool AutoReplyConfigurationModificationEnabled { get; set; }


        /// <summary>
        /// Mailbox calendar process settings.
        /// </summary>
        IAdmExchangeMailboxCalendarSettings CalendarSettings { get; set; }


        /// <summary>
        /// Whether modification to <see cref="CalendarSettings"/> parameter is enabled.
        /// </summary>
        bool CalendarSettingsModificationEnabled { get; set; }


        /// <summary>
        /// Mailbox features.
        /// </summary>
        IAdmExchangeMailboxFeatureCollection MailboxFeatures { get; } 


        /// <summary>
        /// Mailbox rights.
        /// </summary>
        IAdmExchangeMailboxRights MailboxRights { get; set; }


        /// <summary>
        /// Whether modification to <see cref="MailboxRights"/> parameter is enabled.
        /// </summary>
        bool MailboxRightsModificationEnabled { get; set; }


        /// <summary>
        /// Sharing policy.
        /// </summary>
        IAdmObjectReference SharingPolicy { get; set; }


        /// <summary>
        /// Whether modification to <see cref="SharingPolicy"/> parameter is enabled.
        /// </summary>
        bool SharingPolicyModificationEnabled { get; set; }


        /// <summary>
        /// Managed folder mailbox policy.
        /// </summary>
        IAdmObjectReference ManagedFolderMailboxPolicy { get; set; }


        /// <summary>
        /// Whether modification to <see cref="ManagedFolderMailboxPolicy"/> parameter is enabled.
        /// </summary>
        bool ManagedFolderMailboxPolicyModificationEnabled { get; set; }


        /// <summary>
        /// Role assignment policy.
        /// </summary>
        IAdmObjectReference RoleAssignmentPolicy { get; set; }


        /// <summary>
        /// Whether modification to <see cref="RoleAssignmentPolicy"/> parameter is enabled.
        /// </summary>
        bool RoleAssignmentPolicyModificationEnabled { get; set; }


        /// <summary>
        /// Address book policy.
        /// </summary>
        IAdmObjectReference AddressBookPolicy { get; set; }


        /// <summary>
        /// Whether modification to <see cref="AddressBookPolicy"/> parameter is enabled.
        /// </summary>
        bool AddressBookPolicyModificationEnabled { get; set; }


        /// <summary>
        /// Retention policy.
        /// </summary>
        IAdmObjectReference RetentionPolicy { get; set; }


        /// <summary>
        /// Whether modification to <see cref="RetentionPolicy"/> parameter is enabled.
        /// </summary>
        bool RetentionPolicyModificationEnabled { get; set; }


        /// <summary>
        /// Storage quotas.
        /// </summary>
        IAdmExchangeStorageQuotas StorageQuotas { get; }


        /// <summary>
        /// Storage database.
        /// </summary>
        string StorageDatabase { get; }


        /// <summary>
        /// Mailbox usage info (read-only).
        /// </summary>
        IAdmExchangeMailboxUsageInfo UsageInfo { get; }
    }
}
