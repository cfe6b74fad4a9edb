/*
 * Describes one report entry with a required key, an optional type and a visibility flag that
 * defaults to true.
 */
using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    public class ReportElement : ConfigurationElement
    {
        [ConfigurationProperty("key", IsKey = true, IsRequired = true)]
        public string Key
        {
            get { return (string)this["key"]; }
            set { this["key"] = value; }
        }

        /// <summary>
        /// This is also marked as a key, but ReportElementCollection builds its keys from Key
        /// alone.
        /// </summary>
        [ConfigurationProperty("type", IsKey = true, IsRequired = false)]
        public string Type
        {
            get { return (string)this["type"]; }
            set { this["type"] = value; }
        }

        [ConfigurationProperty("visible", DefaultValue = true)]
        public bool Visible
        {
            // A null stored value reads as visible (true).
            get { return (bool?)this["visible"] ?? true; }
            set { this["visible"] = value; }
        }
    }
}
