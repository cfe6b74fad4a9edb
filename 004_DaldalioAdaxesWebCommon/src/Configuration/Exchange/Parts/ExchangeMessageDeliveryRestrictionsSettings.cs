/*
 * Holds two independent on/off flags in the inherited key-based store and is one of the three
 * children of the mail flow settings. Instances start empty or come from JSON, and MergeWithCore
 * ORs each flag with the other instance's flag.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    using System;

    [Serializable]
    public class ExchangeMessageDeliveryRestrictionsSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// Store keys that match the JSON constructor parameter names.
        /// </summary>
        private const string acceptMessagesFromEnabledKey = "acceptMessagesFromEnabled";
        private const string rejectMessagesFromEnabledKey = "rejectMessagesFromEnabled";

        public ExchangeMessageDeliveryRestrictionsSettings()
            : base(false)
        {
        }

        [Newtonsoft.Json.JsonConstructor]
        public ExchangeMessageDeliveryRestrictionsSettings(
            bool acceptMessagesFromEnabled,
            bool rejectMessagesFromEnabled)
            : base(true)
        {
            // Both values pass through private setters into the base store.
            this.AcceptMessagesFromEnabled = acceptMessagesFromEnabled;
            this.RejectMessagesFromEnabled = rejectMessagesFromEnabled;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // A direct cast; another container type throws InvalidCastException.
            ExchangeMessageDeliveryRestrictionsSettings castedInstance = (ExchangeMessageDeliveryRestrictionsSettings)instance;

            // Example: AcceptMessagesFromEnabled true and RejectMessagesFromEnabled false here,
            // both false in the other. The result is unchanged, because OR with false keeps the
            // value.
            AcceptMessagesFromEnabled = AcceptMessagesFromEnabled | castedInstance.AcceptMessagesFromEnabled;
            RejectMessagesFromEnabled = RejectMessagesFromEnabled | castedInstance.RejectMessagesFromEnabled;
        }

        public bool AcceptMessagesFromEnabled
        {
            get
            {
                return GetSettings(acceptMessagesFromEnabledKey);
            }

            private set
            {
                SetSettings(acceptMessagesFromEnabledKey, value);
            }
        }

        public bool RejectMessagesFromEnabled
        {
            get
            {
                return GetSettings(rejectMessagesFromEnabledKey);
            }

            private set
            {
                SetSettings(rejectMessagesFromEnabledKey, value);
            }
        }
    }
}
