/*
 * Holds two on/off flags for message size restrictions in the inherited key-based store and is
 * another child of the mail flow settings. An instance is created empty or from JSON. A merge ORs
 * each flag with the other instance's flag, so no merge turns a flag off.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    using System;

    [Serializable]
    public class ExchangeMessageSizeRestrictionsSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// Keys into the base store, spelled like the JSON constructor parameters.
        /// </summary>
        private const string maxReceivingMessageSizeEnabledKey = "maxReceivingMessageSizeEnabled";
        private const string maxSendingMessageSizeEnabledKey = "maxSendingMessageSizeEnabled";

        public ExchangeMessageSizeRestrictionsSettings()
            : base(false)
        {
        }

        [Newtonsoft.Json.JsonConstructor]
        public ExchangeMessageSizeRestrictionsSettings(
            bool maxReceivingMessageSizeEnabled,
            bool maxSendingMessageSizeEnabled)
            : base(true)
        {
            // Stored through the private setters, so the values live in the base store rather than
            // in fields.
            this.MaxReceivingMessageSizeEnabled = maxReceivingMessageSizeEnabled;
            this.MaxSendingMessageSizeEnabled = maxSendingMessageSizeEnabled;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeMessageSizeRestrictionsSettings castedInstance = (ExchangeMessageSizeRestrictionsSettings)instance;

            // ORs each flag. For example, receiving false and sending true here, and receiving
            // true and sending false in the other, gives both true.
            MaxReceivingMessageSizeEnabled = MaxReceivingMessageSizeEnabled | castedInstance.MaxReceivingMessageSizeEnabled;
            MaxSendingMessageSizeEnabled = MaxSendingMessageSizeEnabled | castedInstance.MaxSendingMessageSizeEnabled;
        }

        public bool MaxReceivingMessageSizeEnabled
        {
            get
            {
                return GetSettings(maxReceivingMessageSizeEnabledKey);
            }

            private set
            {
                SetSettings(maxReceivingMessageSizeEnabledKey, value);
            }
        }

        public bool MaxSendingMessageSizeEnabled
        {
            get
            {
                return GetSettings(maxSendingMessageSizeEnabledKey);
            }

            private set
            {
                SetSettings(maxSendingMessageSizeEnabledKey, value);
            }
        }
    }
}
