/*
 * Groups the policy, feature and mail flow sections of mailbox settings and converts them together
 * to and from one DTO. Each section sits in a field shared by a get-only property for code and an
 * Internal property that XmlSerializer writes as an XML element; that property's setter swaps null
 * for a new default section. ToDto passes the recipient type only to the mail flow section,
 * through ToMailboxDto, while policies and features convert the same way for every type.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange
{
    public class ExchangeMailboxFeaturesSettings
    {
        private ExchangePoliciesSettings policies = new ExchangePoliciesSettings();
        private ExchangeFeaturesSettings features = new ExchangeFeaturesSettings();
        private ExchangeMailFlowSettings mailFlowSettings = new ExchangeMailFlowSettings();

        public ExchangePoliciesSettings Policies
        {
            get { return policies; }
        }

        public ExchangeFeaturesSettings Features
        {
            get { return features; }
        }

        public ExchangeMailFlowSettings MailFlowSettings
        {
            get { return mailFlowSettings; }
        }

        [XmlElement("policies", Namespace = "http://vendor.example/product")]
        public ExchangePoliciesSettings PoliciesInternal
        {
            get { return policies; }
            set { policies = value ?? new ExchangePoliciesSettings(); }
        }

        [XmlElement("features", Namespace = "http://vendor.example/product")]
        public ExchangeFeaturesSettings FeaturesInternal
        {
            get { return features; }
            set { features = value ?? new ExchangeFeaturesSettings(); }
        }

        [XmlElement("mailFlowSettings", Namespace = "http://vendor.example/product")]
        public ExchangeMailFlowSettings MailFlowSettingsInternal
        {
            get { return mailFlowSettings; }
            set { mailFlowSettings = value ?? new ExchangeMailFlowSettings(); }
        }

        public ExchangeMailboxFeaturesSettingsDto ToDto(ExchangePropertiesRecipientType recipientType)
        {
            return new ExchangeMailboxFeaturesSettingsDto
            {
                Policies = Policies.ToDto(),
                Features = Features.ToDto(),
                MailFlowSettings = MailFlowSettings.ToMailboxDto(recipientType)
            };
        }

        /// <summary>
        /// dto must not be null. Each section is updated in place only when its DTO is present, so
        /// a null part keeps that section's current values.
        /// </summary>
        public void FromDto(ExchangeMailboxFeaturesSettingsDto dto)
        {
            if (dto.Policies != null)
                Policies.FromDto(dto.Policies);
            if (dto.Features != null)
                Features.FromDto(dto.Features);
            if (dto.MailFlowSettings != null)
                MailFlowSettings.FromDto(dto.MailFlowSettings);
        }
    }
}
