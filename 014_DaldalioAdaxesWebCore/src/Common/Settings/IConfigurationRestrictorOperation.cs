/*
 * Declares the restriction contracts that decide which operations the host apps may offer. Every
 * restrictor exposes IsAllowed as the overall switch, and the derived interfaces add finer checks
 * for object types, mailbox conversion targets, properties, custom commands and Exchange property
 * filtering.
 */
using System;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply;
namespace Daldalio.Adaxes.Web.Core.Common.Settings
{
    public interface IConfigurationRestrictorOperation
    {
        bool IsAllowed { get; }
    }
    public interface IConfigurationRestrictorCreateOperation : IConfigurationRestrictorOperation
    {
        /// <summary>
        /// Per-object-type check that sits alongside the overall IsAllowed switch.
        /// </summary>
        bool IsAllowedFor(string objectType);
    }
    public interface IConfigurationRestrictorConvertMailboxOperation : IConfigurationRestrictorOperation
    {
        ConvertMailboxType[] GetAllowedTypes();

        /// <summary>
        /// Adds to the allowed conversion types, so later GetAllowedTypes and IsAllowedType results
        /// can differ from earlier ones.
        /// </summary>
        void AddAllowedTypes(System.Collections.Generic.IEnumerable<ConvertMailboxType> types);
        
        bool IsAllowedType(ConvertMailboxType type);
    }
    public interface IConfigurationRestrictorModifyOperation : IConfigurationRestrictorOperation
    {
        bool IsPropertyModificationAllowed(string objectType, string propertyName);

        bool IsO365PropertiesModificationAllowed();
    }
    public interface IConfigurationRestrictorCustomCommandOperation : IConfigurationRestrictorOperation
    {
        bool IsAllowedFor(Guid customCommandId);

        Guid[] GetAllowedCustomCommands();

        /// <summary>
        /// Adds to the allowed custom command set, in the same way that AddAllowedTypes adds
        /// mailbox conversion types.
        /// </summary>
        void AddAllowedCustomCommand(Guid customCommandId);
    }
    public interface IConfigurationRestrictorExchangePropertiesOperation : IConfigurationRestrictorOperation
    {
        /// <summary>
        /// The Filter methods return void and take the DTO itself, so any filtering they do acts on
        /// the object that was passed in.
        /// </summary>
        void FilterExchangeProperties(ExchangePropertiesDto props);

        void FilterMailboxUsageInfo(ExchangeMailboxUsageInfo usageInfo);

        void FilterAutoReplyConfiguration(ExchangeAutoReplyValueDto autoReplyConfiguration);

        bool IsSendAsEnabled();

        bool IsCalendarPermissionEnabled();

        bool IsFullAccessEnabled();

        bool IsMailboxMembersEnabled();

        void EnsureExchangePropertiesRestrictions(ExchangePropertiesDto props);

        IConfigurationRestrictorOperation MailboxStorages { get; }

        bool IsMobileDevicesEnabled();
    }
}
