/*
 * Groups three child settings containers (delivery options, message delivery restrictions and
 * message size restrictions) and stores no flags of its own. Each operation is passed down to the
 * children. A merge merges each child with the matching child of the other instance, MakeReadOnly
 * seals the children before the base, and the enabled check asks the children in turn. The
 * children are readonly fields, set once by either constructor and never null afterwards.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    using System;

    [Serializable]
    public class ExchangeMailFlowSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// Owned children, created empty by the default constructor or supplied by the JSON
        /// constructor. They are readonly, so they are never swapped, only merged into.
        /// </summary>
        private readonly ExchangeDeliveryOptionsSettings deliveryOptions;
        private readonly ExchangeMessageSizeRestrictionsSettings messageSizeRestrictions;
        private readonly ExchangeMessageDeliveryRestrictionsSettings messageDeliveryRestrictions;

        public ExchangeMailFlowSettings()
            : base(false)
        {
            this.deliveryOptions = new ExchangeDeliveryOptionsSettings();
            this.messageDeliveryRestrictions = new ExchangeMessageDeliveryRestrictionsSettings();
            this.messageSizeRestrictions = new ExchangeMessageSizeRestrictionsSettings();
        }

        [Newtonsoft.Json.JsonConstructor]
        public ExchangeMailFlowSettings(
            ExchangeDeliveryOptionsSettings deliveryOptions,
            ExchangeMessageDeliveryRestrictionsSettings messageDeliveryRestrictions,
            ExchangeMessageSizeRestrictionsSettings messageSizeRestrictions)
            : base(true)
        {
            // When a child is missing from the JSON, Newtonsoft passes null, so deserialization
            // fails here instead of leaving a null field for later merges to dereference.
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

            // Merges child by child. The other instance's children are non-null because of the
            // constructor checks, and a wrong argument type throws at the cast.
            ExchangeMailFlowSettings castedInstance = (ExchangeMailFlowSettings)instance;
            this.deliveryOptions.MergeWith(castedInstance.DeliveryOptions);
            this.messageDeliveryRestrictions.MergeWith(castedInstance.MessageDeliveryRestrictions);
            this.messageSizeRestrictions.MergeWith(castedInstance.MessageSizeRestrictions);
        }

        public override void MakeReadOnly()
        {
            // The children are sealed before base.MakeReadOnly runs.
            this.deliveryOptions.MakeReadOnly();
            this.messageDeliveryRestrictions.MakeReadOnly();
            this.messageSizeRestrictions.MakeReadOnly();

            base.MakeReadOnly();
        }

        public override bool isAtLeastOneSettingsEnabled()
        {
            // Short-circuit OR: if delivery options report an enabled setting, the other two
            // children are not asked. This container's own base store is not consulted.
            return this.deliveryOptions.isAtLeastOneSettingsEnabled() || this.messageDeliveryRestrictions.isAtLeastOneSettingsEnabled() || this.messageSizeRestrictions.isAtLeastOneSettingsEnabled(); ;
        }

        public ExchangeDeliveryOptionsSettings DeliveryOptions
        {
            get
            {
                return this.deliveryOptions;
            }
        }

        public ExchangeMessageSizeRestrictionsSettings MessageSizeRestrictions
        {
            get
            {
                return this.messageSizeRestrictions;
            }
        }

        public ExchangeMessageDeliveryRestrictionsSettings MessageDeliveryRestrictions
        {
            get
            {
                return this.messageDeliveryRestrictions;
            }
        }
    }
}
