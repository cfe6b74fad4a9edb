/*
 * Keeps four switches for which mailbox usage figures are shown, each as its own XML attribute,
 * and copies them to and from their transfer object. ToDto builds a new DTO per call, so edits to
 * it reach these settings only through FromDto.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange
{
    /// <summary>
    /// Which mailbox usage figures are shown; each is stored as a separate XML attribute.
    /// </summary>
    public class ExchangeMailboxUsageSettings
    {
        private bool usageInfoEnabled;
        private bool lastLogonEnabled;
        private bool storageQuotasEnabled;
        private bool deletedItemsRetentionEnabled;

        /// <summary>
        /// If the attribute is absent from the XML, the serializer never calls this setter, so the
        /// flag stays false.
        /// </summary>
        [XmlAttribute("usageInfoEnabled")]
        public bool UsageInfoEnabled
        {
            get { return usageInfoEnabled; }
            set { usageInfoEnabled = value; }
        }

        [XmlAttribute("lastLogonEnabled")]
        public bool LastLogonEnabled
        {
            get { return lastLogonEnabled; }
            set { lastLogonEnabled = value; }
        }

        [XmlAttribute("storageQuotasEnabled")]
        public bool StorageQuotasEnabled
        {
            get { return storageQuotasEnabled; }
            set { storageQuotasEnabled = value; }
        }

        [XmlAttribute("deletedItemsRetentionEnabled")]
        public bool DeletedItemsRetentionEnabled
        {
            get { return deletedItemsRetentionEnabled; }
            set { deletedItemsRetentionEnabled = value; }
        }

        /// <summary>
        /// The result shares no state with this object, since all four members are bool values
        /// copied at call time.
        /// </summary>
        public ExchangeMailboxUsageSettingsDto ToDto()
        {
            return new ExchangeMailboxUsageSettingsDto
            {
                DeletedItemsRetentionEnabled = DeletedItemsRetentionEnabled,
                LastLogonEnabled = LastLogonEnabled,
                StorageQuotasEnabled = StorageQuotasEnabled,
                UsageInfoEnabled = UsageInfoEnabled
            };
        }

        /// <summary>
        /// The DTO must not be null; all four flags are overwritten together.
        /// </summary>
        public void FromDto(ExchangeMailboxUsageSettingsDto dto)
        {
            // A null dto throws on this first read, before any flag is assigned, so no partial
            // update can happen.
            UsageInfoEnabled = dto.UsageInfoEnabled;
            LastLogonEnabled = dto.LastLogonEnabled;
            StorageQuotasEnabled = dto.StorageQuotasEnabled;
            DeletedItemsRetentionEnabled = dto.DeletedItemsRetentionEnabled;
        }
    }
}
