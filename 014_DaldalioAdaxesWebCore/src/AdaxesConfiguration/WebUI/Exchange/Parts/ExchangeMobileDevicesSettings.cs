/*
 * Holds four flags for mobile-device operations: allow, block, wipe and delete. They live in
 * private bool fields of this class instead of the GetSettings/SetSettings store used by the
 * sibling containers. The JSON constructor writes the fields directly, and MergeWithCore ORs each
 * one with the matching property of another instance. No other code here changes them.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    public class ExchangeMobileDevicesSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// These fields are not readonly because MergeWithCore assigns them after construction.
        /// </summary>
        private bool allowOperationEnabled;
        private bool blockOperationEnabled;
        private bool wipeOperationEnabled;
        private bool deleteOperationEnabled;

        /// <summary>
        /// The fields keep their default value of false.
        /// </summary>
        public ExchangeMobileDevicesSettings() : base(false)
        {
        }

        [JsonConstructor]
        public ExchangeMobileDevicesSettings(
            bool allowOperationEnabled,
            bool blockOperationEnabled,
            bool wipeOperationEnabled,
            bool deleteOperationEnabled) : base(true)
        {
            this.allowOperationEnabled = allowOperationEnabled;
            this.blockOperationEnabled = blockOperationEnabled;
            this.wipeOperationEnabled = wipeOperationEnabled;
            this.deleteOperationEnabled = deleteOperationEnabled;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // The cast throws InvalidCastException for another container type. The merge reads the
            // other side through its getters and writes this side's fields directly, since the
            // class has no setters.
            var i = (ExchangeMobileDevicesSettings)instance;
            allowOperationEnabled |= i.AllowOperationEnabled;
            blockOperationEnabled |= i.BlockOperationEnabled;
            wipeOperationEnabled |= i.WipeOperationEnabled;
            deleteOperationEnabled |= i.DeleteOperationEnabled;
        }

        public bool AllowOperationEnabled
        {
            get
            {
                return allowOperationEnabled;
            }
        }

        public bool BlockOperationEnabled
        {
            get
            {
                return blockOperationEnabled;
            }
        }

        public bool WipeOperationEnabled
        {
            get
            {
                return wipeOperationEnabled;
            }
        }

        public bool DeleteOperationEnabled
        {
            get
            {
                return deleteOperationEnabled;
            }
        }
    }
}
