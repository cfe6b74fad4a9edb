/*
 * Holds four on/off flags for the mailbox usage section, covering usage info, last logon, storage
 * quotas and deleted-item retention. XmlSerializer writes each as the named attribute and leaves a
 * missing one false, and the class is also marked Serializable.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [System.Serializable]
    public class AdmWebUIExchangeMailboxUsageSettings : IAdmWebUIExchangeMailboxUsageSettings
    {
        #region IAdmWebUIExchangeMailboxUsageSettings Members

        [XmlAttribute("usageInfoEnabled")]
        public bool UsageInfoEnabled
        {
            get;
            set;
        }

        [XmlAttribute("lastLogonEnabled")]
        public bool LastLogonEnabled
        {
            get;
            set;
        }

        [XmlAttribute("storageQuotasEnabled")]
        public bool StorageQuotasEnabled
        {
            get;
            set;
        }

        [XmlAttribute("deletedItemsRetentionEnabled")]
        public bool DeletedItemsRetentionEnabled
        {
            get;
            set;
        }

        #endregion
    }
}
