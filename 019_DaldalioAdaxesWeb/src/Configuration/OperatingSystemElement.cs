using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// Represents an item in validation operating system collection.
	/// </summary>
	public class OperatingSystemElement : ConfigurationElement
	{
		/// <summary>
		/// Gets or sets operating system name.
		/// </summary>
		[ConfigurationProperty("name", Options = ConfigurationPropertyOptions.IsKey | ConfigurationPropertyOptions.IsRequired)]
		public string Name
		{
			// Key of the element in OperatingSystemElementCollection, so names must be unique.
			get { return (string)this["name"]; }
			set { this["name"] = value; }
		}

		/// <summary>
		/// Gets the service packs collection.
		/// </summary>
		[ConfigurationProperty("servicePacks", IsDefaultCollection = false)]
		[ConfigurationCollection(typeof(ServicePackElementCollection))]
		public ServicePackElementCollection ServicePacks
		{
			get
			{
				// When the element is absent, this reads as an empty collection rather than null.
				return (ServicePackElementCollection)this["servicePacks"];			 
			}
		}
	}
}
