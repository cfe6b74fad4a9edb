/*
 * Gathers a mailbox's Exchange settings into one object: storage, quotas and deleted-item
 * retention, features, policies, delegated access, calendar, automatic replies and the linked
 * mailbox. Most of these are the nested DTOs defined alongside it.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Exchange properties of a user or shared mailbox. When written back, a null member is left
    /// unchanged.
    /// </summary>
    public class ExchangeMailboxPropertiesDto
    {
        public string StorageDatabase { get; set; }

        public ExchangeStorageQuotasDto StorageQuotas { get; set; }

        public ExchangeDeletedRetentionDto DeletedRetention { get; set; }

        public ExchangeMailboxUsageInfo UsageInfo { get; set; }

        public ExchangeMailboxFeaturesDto Features { get; set; }

        public ExchangeConfigObjectIdDto SharingPolicy { get; set; }

        public ExchangeConfigObjectIdDto RoleAssignmentPolicy { get; set; }

        /// <summary>
        /// Retention and address book policies are wrapped in NullableValueDto. The sharing and
        /// role assignment policies above are plain ExchangeConfigObjectIdDto references instead.
        /// </summary>
        public NullableValueDto<ExchangeConfigObjectIdDto> RetentionPolicy { get; set; }

        public NullableValueDto<ExchangeConfigObjectIdDto> AddressBookPolicy { get; set; }

        public ExchangeFullAccessValueDto FullAccess { get; set; }

        /// <summary>
        /// Only the list of recipients, with no rights or auto-mapping attached to them.
        /// </summary>
        public ExchangeDirectoryObjectsValueDto MailboxMembers { get; set; }

        public ExchangeMailboxCalendarSettings CalendarSettings { get; set; }

        public ExchangeAutoReplyValueDto AutoReply { get; set; }

        public DirectoryObjectReferenceDto LinkedMailbox { get; set; }

        public string[] LinkedMailboxTrustedDomains { get; set; }

        public DirectoryObjectReferenceDto LinkedMasterAccount { get; set; }

        /// <summary>
        /// Each trustee listed in Objects gets its ExchangeCalendarRight through an entry in
        /// Rights.
        /// </summary>
        public ExchangeCalendarAccessValueDto CalendarAccess { get; set; }
    }
}
