/*
 * Base for settings groups that keep named boolean switches in a private dictionary. Subclasses
 * expose the switches as properties and define merging, which the public MergeWith hands straight
 * to MergeWithCore.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
	public abstract class ExchangePropertiesSettingsContainer
	{
		private readonly Dictionary<string, bool> settings = new Dictionary<string, bool>
		{
		};

		protected abstract void MergeWithCore(ExchangePropertiesSettingsContainer instance);

		public void MergeWith(ExchangePropertiesSettingsContainer instance)
		{
			MergeWithCore(instance);
		}

		/// <summary>
		/// Returns true as soon as any stored switch is true; an empty dictionary or all-false
		/// values give false.
		/// </summary>
		public virtual bool IsAtLeastOneSettingsEnabled()
		{
			foreach (KeyValuePair<string, bool> setting in settings)
			{
				if (setting.Value)
				{
					return true;
				}
			}

			return false;
		}

		protected bool GetSettings(string settingsKey)
		{
			// A key that was never set reads as false.
			return settings.TryGetValue(settingsKey, out bool value) ? value : false;
		}

		protected void SetSettings(string settingsKey, bool value)
		{
			if (settings.ContainsKey(settingsKey))
			{
				settings[settingsKey] = value;
			}
			else
			{
				settings.Add(settingsKey, value);
			}
		}
	}
}
