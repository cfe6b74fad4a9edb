/*
 * Binds a configuration element with an on/off flag, a configuration set id and a required
 * key/value map from default container DNs to target ids. Each indexer key must match its
 * ConfigurationProperty name.
 */
using System;
using System.Configuration;
using System.Globalization;

namespace Daldalio.Adaxes.SpmlWebService.Configuration
{
	public class AdaxesProviderElement : ConfigurationElement
	{
		[ConfigurationProperty("disabled", DefaultValue = false)]
		public bool Disabled
		{
			get
			{
				return (bool) this["disabled"];
			}

			set
			{
				this["disabled"] = value;
			}
		}

		[ConfigurationProperty("adaxesConfigurationSetId")]
		public string AdaxesConfigurationSetId
		{
			get
			{
				var configSetId = (string)this["adaxesConfigurationSetId"];
				// A missing or empty attribute yields the string form of Guid.Empty, so this
				// getter never returns null or an empty string.
				if(string.IsNullOrEmpty(configSetId))
				{
					return Guid.Empty.ToString(string.Empty, CultureInfo.InvariantCulture);
				}

				return configSetId;
			}

			set
			{
				this["adaxesConfigurationSetId"] = value;
			}
		}

		[ConfigurationProperty("defaultContainerDnToTargetIdMap", IsRequired = true)]
		public KeyValueConfigurationCollection DefaultContainerDNToTargetIdMap
		{
			get
			{
				return (KeyValueConfigurationCollection) this["defaultContainerDnToTargetIdMap"];
			}
		}
	}
}
