/*
 * Holds four flags for mobile-device operations, kept in plain private fields rather than the base
 * container's keyed storage. The parameterless constructor leaves all four at false, and the JSON
 * constructor sets each from the parameter of the same name. A merge ORs every field with the
 * other instance's value, so an operation enabled on either side stays enabled.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    [Serializable]
    public class ExchangeMobileDevicesSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// These fields are not readonly because MergeWithCore updates them; they have no setters.
        /// </summary>
        private bool allowOperationEnabled;
        private bool blockOperationEnabled;
        private bool wipeOperationEnabled;
        private bool deleteOperationEnabled;

        public ExchangeMobileDevicesSettings()
            : base(false)
        {
        }

        [JsonConstructor]
        public ExchangeMobileDevicesSettings(bool allowOperationEnabled, bool blockOperationEnabled, bool wipeOperationEnabled, bool deleteOperationEnabled)
            : base(true)
        {
            this.allowOperationEnabled = allowOperationEnabled;
            this.blockOperationEnabled = blockOperationEnabled;
            this.wipeOperationEnabled = wipeOperationEnabled;
            this.deleteOperationEnabled = deleteOperationEnabled;
        }

        /// <summary>
        /// A null argument throws ArgumentNullException and another container type throws
        /// InvalidCastException, both before any field changes. Otherwise each field keeps true if
        /// either side is true; for example, wipe false merged with true becomes true.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeMobileDevicesSettings targetInstance = (ExchangeMobileDevicesSettings)instance;

            this.allowOperationEnabled |= targetInstance.AllowOperationEnabled;
            this.blockOperationEnabled |= targetInstance.BlockOperationEnabled;
            this.wipeOperationEnabled |= targetInstance.WipeOperationEnabled;
            this.deleteOperationEnabled |= targetInstance.DeleteOperationEnabled;
        }

        public bool AllowOperationEnabled
        {
            get
            {
                return this.allowOperationEnabled;
            }
        }

        public bool BlockOperationEnabled
        {
            get
            {
                return this.blockOperationEnabled;
            }
        }

        public bool WipeOperationEnabled
        {
            get
            {
                return this.wipeOperationEnabled;
            }
        }

        public bool DeleteOperationEnabled
        {
            get
            {
                return this.deleteOperationEnabled;
            }
        }
    }
}
