/*
 * Holds two flags for message-size limits, one for receiving and one for sending, each stored in
 * the base container under its key. The parameterless constructor passes false to the base and
 * sets neither flag; the JSON constructor passes true and sets both. MergeWithCore ORs each flag
 * with the matching flag of another instance.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    public class ExchangeMessageSizeRestrictionsSettings : ExchangePropertiesSettingsContainer
    {
        private const string maxReceivingMessageSizeEnabledKey = "maxReceivingMessageSizeEnabled";
        private const string maxSendingMessageSizeEnabledKey = "maxSendingMessageSizeEnabled";

        public ExchangeMessageSizeRestrictionsSettings() : base(false)
        {
        }

        /// <summary>
        /// Parameters are matched to JSON properties by name; an absent one is false.
        /// </summary>
        [JsonConstructor]
        public ExchangeMessageSizeRestrictionsSettings(
            bool maxReceivingMessageSizeEnabled,
            bool maxSendingMessageSizeEnabled) : base(true)
        {
            MaxReceivingMessageSizeEnabled = maxReceivingMessageSizeEnabled;
            MaxSendingMessageSizeEnabled = maxSendingMessageSizeEnabled;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // A container of the wrong type throws InvalidCastException before either flag
            // changes. For example, sending true here and receiving true in instance gives both
            // flags true.
            var i = (ExchangeMessageSizeRestrictionsSettings)instance;
            MaxReceivingMessageSizeEnabled |= i.MaxReceivingMessageSizeEnabled;
            MaxSendingMessageSizeEnabled |= i.MaxSendingMessageSizeEnabled;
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

        /// <summary>
        /// Follows the same private-setter pattern as the receiving flag.
        /// </summary>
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
