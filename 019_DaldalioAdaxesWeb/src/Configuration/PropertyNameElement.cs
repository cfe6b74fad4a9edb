/*
 * Holds one required property name that also serves as the element's key in a collection.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	public class PropertyNameElement : ConfigurationElement
	{
		[ConfigurationProperty("propertyName", IsKey = true, IsRequired=true)]
		public string PropertyName
		{
			get { return (string)this["propertyName"]; }
			set { this["propertyName"] = value; }
		}
	}
}
