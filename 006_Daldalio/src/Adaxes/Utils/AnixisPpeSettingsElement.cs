/*
 * Configuration element that exposes five attributes for the password check: an on/off switch, the
 * port, the timeout, the retry count and the dictionary file path. Each property reads and writes
 * the base element's value store under the attribute name held in its matching constant.
 */
using System;
using System.Configuration;

namespace Daldalio.Adaxes.Utils {
    public class AnixisPpeSettingsElement : ConfigurationElement {
        private const String enableSupportPropertyName = "enableSupport";
        private const String portPropertyName = "port";
        private const String timeoutPropertyName = "timeout";
        private const String retriesPropertyName = "retries";
        private const String dictionaryFilePropertyName = "dictionaryFile";

        [ConfigurationProperty(AnixisPpeSettingsElement.enableSupportPropertyName)]
        public Boolean EnableSupport {
            get { return (Boolean)base[AnixisPpeSettingsElement.enableSupportPropertyName]; }
            set { base[AnixisPpeSettingsElement.enableSupportPropertyName] = value; }
        }

        /// <summary>
        /// Kept as Int32 here. The reader narrows it to UInt16, as it does with Retries.
        /// </summary>
        [ConfigurationProperty(AnixisPpeSettingsElement.portPropertyName, DefaultValue = 1333)]
        public Int32 Port {
            get { return (Int32)base[AnixisPpeSettingsElement.portPropertyName]; }
            set { base[AnixisPpeSettingsElement.portPropertyName] = value; }
        }

        /// <summary>
        /// The default of 1000 matches the value the API class starts with, which that class's
        /// comment marks as one second.
        /// </summary>
        [ConfigurationProperty(AnixisPpeSettingsElement.timeoutPropertyName, DefaultValue = 1000)]
        public Int32 Timeout {
            get { return (Int32)base[AnixisPpeSettingsElement.timeoutPropertyName]; }
            set { base[AnixisPpeSettingsElement.timeoutPropertyName] = value; }
        }

        [ConfigurationProperty(AnixisPpeSettingsElement.retriesPropertyName, DefaultValue = 2)]
        public Int32 Retries {
            get { return (Int32)base[AnixisPpeSettingsElement.retriesPropertyName]; }
            set { base[AnixisPpeSettingsElement.retriesPropertyName] = value; }
        }

        /// <summary>
        /// Passed unchanged to the native rejection check. The policy message call doesn't use it.
        /// </summary>
        [ConfigurationProperty(AnixisPpeSettingsElement.dictionaryFilePropertyName)]
        public String DictionaryFile {
            get { return (String)base[AnixisPpeSettingsElement.dictionaryFilePropertyName]; }
            set { base[AnixisPpeSettingsElement.dictionaryFilePropertyName] = value; }
        }
    }
}
