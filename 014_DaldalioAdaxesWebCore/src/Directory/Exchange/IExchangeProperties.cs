using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures;


namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
    /// <summary>
    /// Reads and writes the mail-related properties of one recipient; each getter returns its own
    /// result wrapper with a status.
    /// </summary>
    public interface IExchangeProperties
    {
        /// <summary>
        /// Gets the key to the mailbox linked with the mail-enabled object.
        /// </summary>
        /// <returns>Directory object key of linked mailbox or empty if not linked.</returns>
        DirectoryObjectKey GetLinkedMailboxKey();

        /// <summary>
        /// Gets the properties of Exchange object.
        /// </summary>
        /// <returns>The properties of Exchange object.</returns>
        ExchangePropertiesResultDto<ExchangePropertiesDto> GetCore();

        /// <summary>
        /// Gets the usage information about the object's mailbox.
        /// </summary>
        /// <returns>Usage information about the object's mailbox.</returns>
        ExchangePropertiesResultDto<ExchangeMailboxUsageInfo> GetUsageInfo();

        /// <summary>
        /// Gets the auto-reply information about the object's mailbox.
        /// </summary>
        /// <returns>Auto-reply information about the object's mailbox.</returns>
        ExchangePropertiesResultDto<ExchangeAutoReplyValueDto> GetAutoReply();

        /// <summary>
        /// Gets the list of users who have been granted 'Send As' permission on the object's mailbox.
        /// </summary>
        /// <returns>The list of users who have been granted 'Send As' permission on the object's mailbox.</returns>
        ExchangePropertiesResultDto<ExchangeDirectoryObjectsValueDto> GetSendAs();

        /// <summary>
        /// Gets the list of users who have been granted calendar permissions.
        /// </summary>
        /// <returns>The list of users who have been granted calendar permissions.</returns>
        ExchangePropertiesResultDto<ExchangeCalendarAccessValueDto> GetCalendarPermission();

        /// <summary>
        /// Gets the list of users who have been granted the 'Full Access' permission on the object's mailbox.
        /// </summary>
        /// <param name="inheritedPermissions">Get inherited permissions.</param>
        /// <param name="autoMapping">Get auto-mapping data about that permissions.</param>
        /// <returns>The list of users who have been granted the 'Full Access' permission on the object's mailbox.</returns>
        ExchangePropertiesResultDto<ExchangeFullAccessValueDto> GetFullAccessPermissions(
            bool inheritedPermissions, bool autoMapping);

        /// <summary>
        /// Gets the list of mobile devices configured to use this mailbox.
        /// </summary>
        /// <returns>The list of mobile devices configured to use this mailbox.</returns>
        ExchangePropertiesResultDto<ExchangeMobileDeviceDto[]> GetMobileDevices();

        /// <summary>
        /// Applies the specified modification to the object.
        /// </summary>
        /// <param name="value">The modification to apply.</param>
        void ApplyModifications(ExchangePropertiesDto value);
    }
}
