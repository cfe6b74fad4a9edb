using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Configuration
{
	/// <summary>
	/// Abstract class for configuration sections.
	/// It provides some properties that make configuration section file compatible
	/// with common XMLSchema define XSI instance attributes.
	/// </summary>
	/// <remarks>
	/// All Adaxes configuration sections should inherit from <see cref="ConfigurationSectionBase"/>. It let use some
	/// verification tools both while development and during
	/// application deployment/deconfiguration.</remarks>
	public abstract class ConfigurationSectionBase : ConfigurationSection
	{
		#region Protected properties

		/// <summary>
		/// Gets the properties collection.
		/// </summary>
		/// <value>Configuration properties collection.</value>
		protected override ConfigurationPropertyCollection Properties
		{
			// Adds the XML namespace and schema attributes so that section files carrying them
			// load without errors about unrecognized attributes.
			get
			{
				ConfigurationPropertyCollection properties = base.Properties;
				
				// Double-checked lock so that the attributes are added at most once; the flag is
				// kept per section instance, so every derived section type gets the attributes.
				if (!extraPropertiesAdded)
				{
					lock (propertiesSyncRoot)
					{
						if (!extraPropertiesAdded)
						{
							// Contains guards against a derived class that already declares one of
							// these attributes.
							if (!properties.Contains("xmlns"))
								properties.Add(new ConfigurationProperty("xmlns", typeof(string)));
							if (!properties.Contains("xmlns:xsi"))
								properties.Add(new ConfigurationProperty("xmlns:xsi", typeof(string)));
							if (!properties.Contains("xsi:schemaLocation"))
								properties.Add(new ConfigurationProperty("xsi:schemaLocation", typeof(string)));
							if (!properties.Contains("xsi:type"))
                                properties.Add(new ConfigurationProperty("xsi:type", typeof(string)));
                            extraPropertiesAdded = true;
						}
					}
				}
				
				return properties;
			}
		}
        #endregion

        #region Private fields

        private static readonly object propertiesSyncRoot = new object();
		private bool extraPropertiesAdded = false;

		#endregion
	}
}
