/*
 * Configuration entry that names one service pack; the required name is its key in the containing
 * collection.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    public class ServicePackElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }
    }
}
