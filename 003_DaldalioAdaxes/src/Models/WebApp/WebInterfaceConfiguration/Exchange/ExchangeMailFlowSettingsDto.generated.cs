/*
 * Groups three nested settings objects for delivery options, message size limits and delivery
 * restrictions, with no flags of its own. MergeWithCore merges each child with the matching child
 * of another instance. IsAtLeastOneSettingsEnabled answers from the children alone.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeMailFlowSettingsDto : ExchangePropertiesSettingsContainer {
        public ExchangeDeliveryOptionsSettingsDto DeliveryOptions { get; set; } = new ExchangeDeliveryOptionsSettingsDto();
        public ExchangeMessageSizeRestrictionsSettingsDto MessageSizeRestrictions { get; set; } = new ExchangeMessageSizeRestrictionsSettingsDto();
        public ExchangeMessageDeliveryRestrictionsSettingsDto MessageDeliveryRestrictions { get; set; } = new ExchangeMessageDeliveryRestrictionsSettingsDto();
        /// <summary>
        /// Merging is delegated child by child; each child applies its own OR rules to its flags.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }
            ExchangeMailFlowSettingsDto dtoInstance = (ExchangeMailFlowSettingsDto)instance;
            DeliveryOptions.MergeWith(dtoInstance.DeliveryOptions);
            MessageDeliveryRestrictions.MergeWith(dtoInstance.MessageDeliveryRestrictions);
            MessageSizeRestrictions.MergeWith(dtoInstance.MessageSizeRestrictions);
        }
        /// <summary>
        /// Short-circuits: as soon as one child reports an enabled setting, later children are not
        /// asked.
        /// </summary>
        public override bool IsAtLeastOneSettingsEnabled()
        {
            return DeliveryOptions.IsAtLeastOneSettingsEnabled() ||
                MessageDeliveryRestrictions.IsAtLeastOneSettingsEnabled() ||
                MessageSizeRestrictions.IsAtLeastOneSettingsEnabled();
        }
    }
}
