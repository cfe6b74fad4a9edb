/*
 * Holds two flags for delivery restrictions, accept-messages-from and reject-messages-from, stored
 * in the base container under their key strings. The JSON constructor sets them and MergeWithCore
 * OR-merges them with another instance. The two flags are independent, and nothing here stops both
 * from being true.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    public class ExchangeMessageDeliveryRestrictionsSettings : ExchangePropertiesSettingsContainer
    {
        private const string acceptMessagesFromEnabledKey = "acceptMessagesFromEnabled";
        private const string rejectMessagesFromEnabledKey = "rejectMessagesFromEnabled";

        public ExchangeMessageDeliveryRestrictionsSettings() : base(false)
        {
        }

        /// <summary>
        /// Newtonsoft.Json binds both flags by name; a flag missing from the JSON arrives as false.
        /// </summary>
        [JsonConstructor]
        public ExchangeMessageDeliveryRestrictionsSettings(
            bool acceptMessagesFromEnabled,
            bool rejectMessagesFromEnabled) : base(true)
        {
            AcceptMessagesFromEnabled = acceptMessagesFromEnabled;
            RejectMessagesFromEnabled = rejectMessagesFromEnabled;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // The cast throws InvalidCastException for another container type. After it, each flag
            // becomes this OR instance, so true here and false there gives true.
            var i = (ExchangeMessageDeliveryRestrictionsSettings)instance;
            AcceptMessagesFromEnabled |= i.AcceptMessagesFromEnabled;
            RejectMessagesFromEnabled |= i.RejectMessagesFromEnabled;
        }

        /// <summary>
        /// The private setter keeps writes inside the constructor and the merge.
        /// </summary>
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
