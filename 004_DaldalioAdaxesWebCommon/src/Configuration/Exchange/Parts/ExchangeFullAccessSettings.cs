/*
 * Holds two full-access flags in plain private fields instead of the base container's keyed
 * storage. The JSON constructor sets both fields, while the parameterless constructor leaves them
 * at the C# default of false. The only later change is a merge, which ORs each field with the
 * other instance's value.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    [Serializable]
    public class ExchangeFullAccessSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// These fields are not readonly because MergeWithCore writes them. Nothing else here
        /// assigns them after construction.
        /// </summary>
        private bool doNotShowDefaultDelegatesEnabled;
        private bool allowControlAutoMappingFeatureEnabled;

        public ExchangeFullAccessSettings()
            : base(false)
        {
        }

        [JsonConstructor]
        public ExchangeFullAccessSettings(bool doNotShowDefaultDelegatesEnabled, bool allowControlAutoMappingFeatureEnabled)
            : base(true)
        {
            this.doNotShowDefaultDelegatesEnabled = doNotShowDefaultDelegatesEnabled;
            this.allowControlAutoMappingFeatureEnabled = allowControlAutoMappingFeatureEnabled;
        }

        /// <summary>
        /// A null argument throws ArgumentNullException and another container type throws
        /// InvalidCastException. Otherwise each field keeps true if either side is true; false
        /// merged with false stays false.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeFullAccessSettings targetInstance = (ExchangeFullAccessSettings)instance;

            doNotShowDefaultDelegatesEnabled |= targetInstance.DoNotShowDefaultDelegatesEnabled;
            allowControlAutoMappingFeatureEnabled |= targetInstance.AllowControlAutoMappingFeatureEnabled;
        }

        public bool DoNotShowDefaultDelegatesEnabled
        {
            get
            {
                return this.doNotShowDefaultDelegatesEnabled;
            }
        }

        public bool AllowControlAutoMappingFeatureEnabled
        {
            get
            {
                return this.allowControlAutoMappingFeatureEnabled;
            }
        }
    }
}
