/*
 * Reads and writes three attributes of a configuration element that decide whether user photos are
 * shown and at what size. Each getter casts the stored value directly, and the declared defaults
 * (disabled, 30 by 30) supply a value when an attribute is absent, so the casts always have
 * something to unbox.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    public class UserPhotosElement : ConfigurationElement
    {
        [ConfigurationProperty("enabled", DefaultValue = false)]
        public bool Enabled
        {
            get
            {
                return (bool)this["enabled"];
            }
            set
            {
                this["enabled"] = value;
            }
        }

        [ConfigurationProperty("width", DefaultValue = 30)]
        public int Width
        {
            get
            {
                return (int)this["width"];
            }
            set
            {
                this["width"] = value;
            }
        }

        [ConfigurationProperty("height", DefaultValue = 30)]
        public int Height
        {
            get
            {
                return (int)this["height"];
            }
            set
            {
                this["height"] = value;
            }
        }
    }
}
