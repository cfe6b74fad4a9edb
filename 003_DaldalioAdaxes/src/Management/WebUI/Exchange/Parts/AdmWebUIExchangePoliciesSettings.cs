/*
 * Holds five on/off flags for the mailbox policies section: managed folder, sharing, role
 * assignment, retention and address book policies. XmlSerializer writes each as the named
 * attribute and leaves a missing one false. The class is also marked Serializable and is nested in
 * the mailbox features settings as its policies element.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [System.Serializable]
    public class AdmWebUIExchangePoliciesSettings : IAdmWebUIExchangePoliciesSettings
    {
        #region IAdmWebUIExchangePoliciesSettings Members

        [XmlAttribute("managedFolderPolicyEnabled")]
        public bool ManagedFolderPolicyEnabled
        {
            get;
            set;
        }

        [XmlAttribute("sharingPolicyEnabled")]
        public bool SharingPolicyEnabled
        {
            get;
            set;
        }

        [XmlAttribute("roleAssignmentPolicyEnabled")]
        public bool RoleAssignmentPolicyEnabled
        {
            get;
            set;
        }

        [XmlAttribute("retentionPolicyEnabled")]
        public bool RetentionPolicyEnabled
        {
            get;
            set;
        }

        [XmlAttribute("addressBookPolicyEnabled")]
        public bool AddressBookPolicyEnabled
        {
            get;
            set;
        }

        #endregion
    }
}
