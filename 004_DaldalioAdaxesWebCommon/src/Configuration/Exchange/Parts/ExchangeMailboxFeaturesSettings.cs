/*
 * Sits one level above the mail flow settings and groups policies, features and mail flow as three
 * owned child containers, with no flags of its own. Merging, MakeReadOnly and the enabled check
 * each walk the children in the order policies, features, mail flow. MakeReadOnly seals the base
 * only after all three children. Both constructors leave every child non-null.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    using System;

    [Serializable]
    public class ExchangeMailboxFeaturesSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// Readonly, so the same three objects serve for the life of the instance; merges change
        /// their contents, not the references.
        /// </summary>
        private readonly ExchangePoliciesSettings policies;
        private readonly ExchangeMailFlowSettings mailFlowSettings;
        private readonly ExchangeFeaturesSettings features;

        public ExchangeMailboxFeaturesSettings()
            : base(false)
        {
            this.policies = new ExchangePoliciesSettings();
            this.features = new ExchangeFeaturesSettings();
            this.mailFlowSettings = new ExchangeMailFlowSettings();
        }

        [Newtonsoft.Json.JsonConstructor]
        public ExchangeMailboxFeaturesSettings(
            ExchangePoliciesSettings policies,
            ExchangeFeaturesSettings features,
            ExchangeMailFlowSettings mailFlowSettings)
            : base(true)
        {
            // Rejects a null child, which is also what Newtonsoft passes for a JSON object that
            // lacks that property.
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

            // Calls each child's MergeWith with the matching child of the other instance; an
            // argument of a different type throws at the cast.
            ExchangeMailboxFeaturesSettings castedInstance = (ExchangeMailboxFeaturesSettings)instance;
            this.policies.MergeWith(castedInstance.Policies);
            this.features.MergeWith(castedInstance.Features);
            this.mailFlowSettings.MergeWith(castedInstance.MailFlowSettings);
        }

        public override void MakeReadOnly()
        {
            this.policies.MakeReadOnly();
            this.features.MakeReadOnly();
            this.mailFlowSettings.MakeReadOnly();

            base.MakeReadOnly();
        }

        public override bool isAtLeastOneSettingsEnabled()
        {
            // True as soon as one child reports an enabled setting. For example, if policies
            // returns true, features and mail flow are not asked.
            return this.policies.isAtLeastOneSettingsEnabled() || this.features.isAtLeastOneSettingsEnabled() || this.mailFlowSettings.isAtLeastOneSettingsEnabled();
        }

        public ExchangePoliciesSettings Policies
        {
            get
            {
                return this.policies;
            }
        }

        public ExchangeFeaturesSettings Features
        {
            get
            {
                return this.features;
            }
        }

        public ExchangeMailFlowSettings MailFlowSettings
        {
            get
            {
                return this.mailFlowSettings;
            }
        }
    }
}
