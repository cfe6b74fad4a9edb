/*
 * Holds three keyed delegation flags plus a nested full-access settings object that this class
 * owns. A merge first ORs the three flags with the other instance's and then merges the nested
 * object into this instance's own. The nested object is created fresh by the parameterless
 * constructor and is required, non-null, by the JSON constructor.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    [Serializable]
    public class ExchangeDelegationSettings : ExchangePropertiesSettingsContainer
    {
        private const string sendAsEnabledKey = "sendAsEnabled";
        private const string sendOnBehalfOfEnabledKey = "sendOnBehalfOfEnabled";
        private const string fullAccessEnabledKey = "fullAccessEnabled";

        /// <summary>
        /// This readonly reference is set once in a constructor. The nested object's contents still
        /// change when a merge passes through.
        /// </summary>
        private readonly ExchangeFullAccessSettings fullAccessSettings;

        public ExchangeDelegationSettings()
            : base(false)
        {
            this.fullAccessSettings = new ExchangeFullAccessSettings();
        }

        [JsonConstructor]
        public ExchangeDelegationSettings(bool fullAccessEnabled, bool sendAsEnabled, bool sendOnBehalfOfEnabled, ExchangeFullAccessSettings fullAccessSettings)
            : base(true)
        {
            // A JSON document that lacks the fullAccessSettings section reaches this constructor
            // as null and fails here, before any flag is set.
            if (fullAccessSettings == null)
            {
                throw new ArgumentNullException("fullAccessSettings");
            }

            FullAccessEnabled = fullAccessEnabled;
            SendAsEnabled = sendAsEnabled;
            SendOnBehalfOfEnabled = sendOnBehalfOfEnabled;
            this.fullAccessSettings = fullAccessSettings;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeDelegationSettings targetInstance = (ExchangeDelegationSettings)instance;

            // Each flag ends up true if either side had it true; for example, SendAsEnabled false
            // merged with true becomes true.
            FullAccessEnabled |= targetInstance.FullAccessEnabled;
            SendAsEnabled |= targetInstance.SendAsEnabled;
            SendOnBehalfOfEnabled |= targetInstance.SendOnBehalfOfEnabled;

            // The nested merge runs after the flags. If it throws, the three flags have already
            // been ORed and stay changed.
            fullAccessSettings.MergeWith(targetInstance.FullAccessSettings);
        }

        public bool SendAsEnabled
        {
            get
            {
                return GetSettings(sendAsEnabledKey);
            }
            private set
            {
                SetSettings(sendAsEnabledKey, value);
            }
        }

        public bool SendOnBehalfOfEnabled
        {
            get
            {
                return GetSettings(sendOnBehalfOfEnabledKey);
            }
            private set
            {
                SetSettings(sendOnBehalfOfEnabledKey, value);
            }
        }

        public bool FullAccessEnabled
        {
            get
            {
                return GetSettings(fullAccessEnabledKey);
            }
            private set
            {
                SetSettings(fullAccessEnabledKey, value);
            }
        }

        /// <summary>
        /// Returns the live nested object, not a copy.
        /// </summary>
        public ExchangeFullAccessSettings FullAccessSettings
        {
            get
            {
                return this.fullAccessSettings;
            }
        }
    }
}
