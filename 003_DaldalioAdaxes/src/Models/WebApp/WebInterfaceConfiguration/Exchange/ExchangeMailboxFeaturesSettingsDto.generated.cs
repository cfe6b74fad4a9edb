/*
 * Composes three nested settings objects, policies, features and mail flow, into one container.
 * MergeWithCore merges each child with its counterpart from another instance.
 * IsAtLeastOneSettingsEnabled reports true when any child does, checking them in order.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeMailboxFeaturesSettingsDto : ExchangePropertiesSettingsContainer {
        public ExchangePoliciesSettingsDto Policies { get; set; } = new ExchangePoliciesSettingsDto();
        public ExchangeFeaturesSettingsDto Features { get; set; } = new ExchangeFeaturesSettingsDto();
        public ExchangeMailFlowSettingsDto MailFlowSettings { get; set; } = new ExchangeMailFlowSettingsDto();
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }
            ExchangeMailboxFeaturesSettingsDto dtoInstance = (ExchangeMailboxFeaturesSettingsDto)instance;
            // Each child merge changes the child owned by this instance; the argument's children
            // are only read.
            Policies.MergeWith(dtoInstance.Policies);
            Features.MergeWith(dtoInstance.Features);
            MailFlowSettings.MergeWith(dtoInstance.MailFlowSettings);
        }
        /// <summary>
        /// Stops at the first child that reports an enabled setting, so a later child is not
        /// evaluated once an earlier one answers true.
        /// </summary>
        public override bool IsAtLeastOneSettingsEnabled()
        {
            return Policies.IsAtLeastOneSettingsEnabled() ||
                Features.IsAtLeastOneSettingsEnabled() ||
                MailFlowSettings.IsAtLeastOneSettingsEnabled();
        }
    }
}
