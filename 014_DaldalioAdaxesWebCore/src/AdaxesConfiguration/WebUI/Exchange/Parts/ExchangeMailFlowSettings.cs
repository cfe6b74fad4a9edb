/*
 * Groups three child settings containers (delivery options, message-delivery restrictions and
 * message-size restrictions) under one mail-flow node. It forwards merging, read-only marking and
 * the any-enabled check to each of them. The node holds no flags of its own. Its children sit in
 * readonly fields and are either created fresh by the parameterless constructor or supplied,
 * non-null, to the JSON constructor. Merging another mail-flow node merges each child with the
 * matching child.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    public class ExchangeMailFlowSettings : ExchangePropertiesSettingsContainer
    {
        private readonly ExchangeDeliveryOptionsSettings deliveryOptions;
        private readonly ExchangeMessageSizeRestrictionsSettings messageSizeRestrictions;
        private readonly ExchangeMessageDeliveryRestrictionsSettings messageDeliveryRestrictions;

        /// <summary>
        /// Creates empty children so the three properties are never null on this path.
        /// </summary>
        public ExchangeMailFlowSettings() : base(false)
        {
            deliveryOptions = new ExchangeDeliveryOptionsSettings();
            messageDeliveryRestrictions = new ExchangeMessageDeliveryRestrictionsSettings();
            messageSizeRestrictions = new ExchangeMessageSizeRestrictionsSettings();
        }

        /// <summary>
        /// Newtonsoft.Json supplies the three children by parameter name. A missing or null child
        /// is rejected with ArgumentNullException rather than replaced by a default.
        /// </summary>
        [JsonConstructor]
        public ExchangeMailFlowSettings(
            ExchangeDeliveryOptionsSettings deliveryOptions,
            ExchangeMessageDeliveryRestrictionsSettings messageDeliveryRestrictions,
            ExchangeMessageSizeRestrictionsSettings messageSizeRestrictions) : base(true)
        {
            if (deliveryOptions == null)
            {
                throw new ArgumentNullException("deliveryOptions");
            }
            if (messageDeliveryRestrictions == null)
            {
                throw new ArgumentNullException("messageDeliveryRestrictions");
            }
            if (messageSizeRestrictions == null)
            {
                throw new ArgumentNullException("messageSizeRestrictions");
            }
            
            this.deliveryOptions = deliveryOptions;
            this.messageDeliveryRestrictions = messageDeliveryRestrictions;
            this.messageSizeRestrictions = messageSizeRestrictions;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // The cast fails with InvalidCastException for another container type; after it, each
            // child merges with its counterpart from instance.
            var i = (ExchangeMailFlowSettings)instance;
            deliveryOptions.MergeWith(i.DeliveryOptions);
            messageDeliveryRestrictions.MergeWith(i.MessageDeliveryRestrictions);
            messageSizeRestrictions.MergeWith(i.MessageSizeRestrictions);
        }

        /// <summary>
        /// The children are marked read-only before the base call, so by the time this node is
        /// marked, its whole subtree already is.
        /// </summary>
        public override void MakeReadOnly()
        {
            deliveryOptions.MakeReadOnly();
            messageDeliveryRestrictions.MakeReadOnly();
            messageSizeRestrictions.MakeReadOnly();
            base.MakeReadOnly();
        }

        /// <summary>
        /// Returns true if any child reports an enabled setting; the || chain stops at the first
        /// child that does.
        /// </summary>
        public override bool isAtLeastOneSettingsEnabled()
        {
            return deliveryOptions.isAtLeastOneSettingsEnabled() ||
                   messageDeliveryRestrictions.isAtLeastOneSettingsEnabled() ||
                   messageSizeRestrictions.isAtLeastOneSettingsEnabled();
        }

        public ExchangeDeliveryOptionsSettings DeliveryOptions
        {
            get
            {
                return deliveryOptions;
            }
        }

        public ExchangeMessageSizeRestrictionsSettings MessageSizeRestrictions
        {
            get
            {
                return messageSizeRestrictions;
            }
        }

        public ExchangeMessageDeliveryRestrictionsSettings MessageDeliveryRestrictions
        {
            get
            {
                return messageDeliveryRestrictions;
            }
        }
    }
}
