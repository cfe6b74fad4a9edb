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

		/// <summary>
		/// The extra attributes let a section carry XML namespace and schema attributes without
		/// being rejected as unrecognized.
		/// </summary>
		protected override ConfigurationPropertyCollection Properties
		{
			get
			{
				ConfigurationPropertyCollection properties = base.Properties;

				// Each derived section type has its own property collection, so the attributes
				// are looked for in that collection rather than by a shared flag.
				if (!HasExtraProperties(properties))
				{
					lock (propertiesSyncRoot)
					{
						// The second check inside the lock keeps two threads from both adding the
						// same properties.
						if (!HasExtraProperties(properties))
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
						}
					}
				}

				return properties;
			}
		}

		// Returns whether the given collection already holds all the extra attributes.
		private static bool HasExtraProperties(ConfigurationPropertyCollection properties)
		{
			return properties.Contains("xmlns")
				&& properties.Contains("xmlns:xsi")
				&& properties.Contains("xsi:schemaLocation")
				&& properties.Contains("xsi:type");
		}
	}
}
