using System.Configuration;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// A base class for configuration source sections
	/// that extends predefined system configuration sections.
	/// </summary>
	public abstract class ConfigurationSectionBase : ConfigurationSection
	{
		// A lock object for properties alteration.
		private static readonly object propertiesSyncRoot = new object();

		// A value indicating that additional properties  is added to the config sections
		// for further attributes serialization.
		private static bool extraPropertiesAdded = false;

		/// <summary>
		/// The extra attributes let a section carry XML namespace and schema attributes without
		/// being rejected as unrecognized.
		/// </summary>
		protected override ConfigurationPropertyCollection Properties
		{
			get
			{
				ConfigurationPropertyCollection properties = base.Properties;

				// The flag is static and shared by all derived section types, so after the first
				// section adds the attributes, later types with their own property collections do
				// not get them.
				if (!extraPropertiesAdded)
				{
					lock (propertiesSyncRoot)
					{
						// The second check inside the lock keeps two threads from both adding the
						// same properties.
						if (!extraPropertiesAdded)
						{
							// Each attribute is added only when absent, because adding a duplicate
							// name would fail.
							if (!properties.Contains("xmlns"))
							{
								properties.Add(
									new ConfigurationProperty("xmlns", typeof(string)));
							}
							if (!properties.Contains("xmlns:xsi"))
							{
								properties.Add(
									new ConfigurationProperty("xmlns:xsi", typeof(string)));
							}
							if (!properties.Contains("xsi:schemaLocation"))
							{
								properties.Add(
									new ConfigurationProperty("xsi:schemaLocation", typeof(string)));
							}
							if (!properties.Contains("xsi:type"))
							{
								properties.Add(
									new ConfigurationProperty("xsi:type", typeof(string)));
							}

							extraPropertiesAdded = true;
						}
					}
				}

				return properties;
			}
		}
	}
}
