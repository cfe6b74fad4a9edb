/*
 * Keeps two on/off flags in the inherited key-based store and combines them with the flags of
 * another instance of the same type. The parameterless constructor leaves the store as the base
 * class sets it up. The Newtonsoft constructor takes both flags by parameter name. A merge only
 * ever turns flags on, never off.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    using System;

    [Serializable]
    public class ExchangeDeliveryOptionsSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// Store keys, spelled the same as the JSON constructor parameter names.
        /// </summary>
        private const string forwardingAddressEnabledKey = "forwardingAddressEnabled";
        private const string recipientsLimitsEnabledKey = "recipientsLimitsEnabled";

        public ExchangeDeliveryOptionsSettings()
            : base(false)
        {
        }

        [Newtonsoft.Json.JsonConstructor]
        public ExchangeDeliveryOptionsSettings(
            bool forwardingAddressEnabled,
            bool recipientsLimitsEnabled)
            : base(true)
        {
            this.ForwardingAddressEnabled = forwardingAddressEnabled;
            this.RecipientsLimitsEnabled = recipientsLimitsEnabled;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // A direct cast, so a non-null container of another type throws InvalidCastException
            // instead of merging nothing.
            ExchangeDeliveryOptionsSettings castedInstance = (ExchangeDeliveryOptionsSettings)instance;

            // Example: false here and true in the other gives true; false on both sides stays
            // false.
            ForwardingAddressEnabled = ForwardingAddressEnabled | castedInstance.ForwardingAddressEnabled;
            RecipientsLimitsEnabled = RecipientsLimitsEnabled | castedInstance.RecipientsLimitsEnabled;
        }

        public bool ForwardingAddressEnabled
        {
            get
            {
                return GetSettings(forwardingAddressEnabledKey);
            }

            private set
            {
                SetSettings(forwardingAddressEnabledKey, value);
            }
        }

        public bool RecipientsLimitsEnabled
        {
            get
            {
                return GetSettings(recipientsLimitsEnabledKey);
            }

            private set
            {
                SetSettings(recipientsLimitsEnabledKey, value);
            }
        }
    }
}
