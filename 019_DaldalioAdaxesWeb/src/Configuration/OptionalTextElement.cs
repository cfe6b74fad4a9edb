/*
 * Text element with an extra flag that reads as false unless it is set.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Configuration
{
    public class OptionalTextElement : TextElement
    {
        [ConfigurationProperty("enabled", IsRequired = false, DefaultValue = false)]
        [TypeConverter(typeof(BooleanConverter))]
        public bool Enabled
        {
            get
            {
                object enabled = this["enabled"];
                // A missing value reads as false; a stored value goes through Convert.ToBoolean
                // with the invariant culture, so the string "true" gives true.
                return enabled != null && Convert.ToBoolean(enabled, CultureInfo.InvariantCulture);
            }
            set { this["enabled"] = value; }
        }
    }
}
