/*
 * Holds one required "propertyName" attribute, which also serves as the element's key.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    public class PropertyNameElement : ConfigurationElement
    {
        [ConfigurationProperty("propertyName", IsKey = true, IsRequired = true)]
        public string PropertyName
        {
            get { return (string)this["propertyName"]; }
            set { this["propertyName"] = value; }
        }
    }
}
