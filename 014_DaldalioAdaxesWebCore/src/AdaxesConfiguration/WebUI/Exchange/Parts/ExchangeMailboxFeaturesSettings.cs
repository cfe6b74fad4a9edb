/*
 * Top node for mailbox-feature settings, owning three child containers: policies, features and
 * mail flow. It forwards merging, read-only marking and the any-enabled check to each child. The
 * children sit in readonly fields, either new empty ones from the parameterless constructor or
 * non-null ones passed to the JSON constructor. Because mail flow is itself a composite,
 * MakeReadOnly and the any-enabled check made here also reach its delivery, message-delivery and
 * message-size children.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    public class ExchangeMailboxFeaturesSettings : ExchangePropertiesSettingsContainer
    {
        private readonly ExchangePoliciesSettings policies;
        private readonly ExchangeMailFlowSettings mailFlowSettings;
        private readonly ExchangeFeaturesSettings features;

        public ExchangeMailboxFeaturesSettings() : base(false)
        {
            policies = new ExchangePoliciesSettings();
            features = new ExchangeFeaturesSettings();
            mailFlowSettings = new ExchangeMailFlowSettings();
        }

        /// <summary>
        /// A missing or null child in the JSON throws ArgumentNullException. The checks run in the
        /// order policies, features, mailFlowSettings.
        /// </summary>
        [JsonConstructor]
        public ExchangeMailboxFeaturesSettings(
            ExchangePoliciesSettings policies,
            ExchangeFeaturesSettings features,
            ExchangeMailFlowSettings mailFlowSettings) : base(true)
        {
            if (policies == null)
            {
                throw new ArgumentNullException("policies");
            }
            if (features == null)
            {
                throw new ArgumentNullException("features");
            }
            if (mailFlowSettings == null)
            {
                throw new ArgumentNullException("mailFlowSettings");
            }
            
            this.policies = policies;
            this.features = features;
            this.mailFlowSettings = mailFlowSettings;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // Merges each child with its matching child; a container of a different type throws
            // InvalidCastException at the cast.
            var i = (ExchangeMailboxFeaturesSettings)instance;
            policies.MergeWith(i.Policies);
            features.MergeWith(i.Features);
            mailFlowSettings.MergeWith(i.MailFlowSettings);
        }

        /// <summary>
        /// Marks the subtree first and then this node, matching the order used by the mail-flow
        /// container.
        /// </summary>
        public override void MakeReadOnly()
        {
            policies.MakeReadOnly();
            features.MakeReadOnly();
            mailFlowSettings.MakeReadOnly();
            base.MakeReadOnly();
        }

        /// <summary>
        /// Short-circuits, so features and mail flow are not asked once policies reports an enabled
        /// setting.
        /// </summary>
        public override bool isAtLeastOneSettingsEnabled()
        {
            return policies.isAtLeastOneSettingsEnabled() ||
                   features.isAtLeastOneSettingsEnabled() ||
                   mailFlowSettings.isAtLeastOneSettingsEnabled();
        }

        public ExchangePoliciesSettings Policies
        {
            get
            {
                return policies;
            }
        }

        public ExchangeFeaturesSettings Features
        {
            get
            {
                return features;
            }
        }

        public ExchangeMailFlowSettings MailFlowSettings
        {
            get
            {
                return mailFlowSettings;
            }
        }
    }
}
