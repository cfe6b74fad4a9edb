/*
 * Holds four on/off flags for message approval: the moderation switch, moderators, the
 * no-approval-required option and notifications. XmlSerializer writes each as the attribute named
 * above it and leaves any missing attribute at false. The class is also marked Serializable.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [System.Serializable]
    public class AdmWebUIExchangeMessageApprovalSettings : IAdmWebUIExchangeMessageApprovalSettings
    {
        #region IAdmWebUIExchangeMessageApprovalSettings Members

        [XmlAttribute("moderationSwitchEnabled")]
        public bool ModerationSwitchEnabled
        {
            get;
            set;
        }

        [XmlAttribute("moderatorsEnabled")]
        public bool ModeratorsEnabled
        {
            get;
            set;
        }

        [XmlAttribute("doNotRequireMsgApprovalEnabled")]
        public bool DoNotRequireMsgApprovalEnabled
        {
            get;
            set;
        }

        [XmlAttribute("notificationsEnabled")]
        public bool NotificationsEnabled
        {
            get;
            set;
        }

        #endregion
    }
}
