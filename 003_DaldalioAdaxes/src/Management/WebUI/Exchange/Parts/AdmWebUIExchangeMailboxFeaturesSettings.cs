/*
 * Top of the mailbox features settings tree: it holds policy, feature and mail-flow settings
 * objects, each carrying its own flags or further nested objects. Callers read the parts through
 * interface-typed getters. XmlSerializer goes through the Internal properties, which write each
 * part as a named child element and accept replacements.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [System.Serializable]
    public class AdmWebUIExchangeMailboxFeaturesSettings : IAdmWebUIExchangeMailboxFeaturesSettings
    {
        /// <summary>
        /// Each part starts as a default instance, and the Internal setters replace null with a new
        /// one, so Policies, Features and MailFlowSettings never return null.
        /// </summary>
        private AdmWebUIExchangePoliciesSettings policies = new AdmWebUIExchangePoliciesSettings();
        private AdmWebUIExchangeFeaturesSettings features = new AdmWebUIExchangeFeaturesSettings();
        private AdmWebUIExchangeMailFlowSettings mailFlowSettings = new AdmWebUIExchangeMailFlowSettings();

        #region IAdmWebUIExchangeMailboxFeaturesSettings Members

        public IAdmWebUIExchangePoliciesSettings Policies
        {
            get
            {
                return policies;
            }
        }

        public IAdmWebUIExchangeFeaturesSettings Features
        {
            get
            {
                return features;
            }
        }

        public IAdmWebUIExchangeMailFlowSettings MailFlowSettings
        {
            get
            {
                return mailFlowSettings;
            }
        }

        #endregion

        [XmlElement("policies", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIExchangePoliciesSettings PoliciesInternal
        {
            get
            {
                return policies;
            }
            set
            {
                policies = value ?? new AdmWebUIExchangePoliciesSettings();
            }
        }

        /// <summary>
        /// Assigning here replaces the object that Features returns; callers holding the earlier
        /// reference keep the old instance.
        /// </summary>
        [XmlElement("features", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIExchangeFeaturesSettings FeaturesInternal
        {
            get
            {
                return features;
            }
            set
            {
                features = value ?? new AdmWebUIExchangeFeaturesSettings();
            }
        }

        [XmlElement("mailFlowSettings", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIExchangeMailFlowSettings MailFlowSettingsInternal
        {
            get
            {
                return mailFlowSettings;
            }
            set
            {
                mailFlowSettings = value ?? new AdmWebUIExchangeMailFlowSettings();
            }
        }
    }
}
