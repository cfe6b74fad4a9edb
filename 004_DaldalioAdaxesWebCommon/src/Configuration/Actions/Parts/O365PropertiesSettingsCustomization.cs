using System;
using Daldalio.Adaxes.Web.Common.Configuration.O365;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	/// <summary>Stores O365 property parameters and settings.</summary>
	[Serializable]
	public class O365PropertiesSettingsCustomization
	{
		/// <summary>
		/// When false, some of the default settings are used rather than all of customizedValue.
		/// </summary>
		private readonly bool overrideDefaults;
		private O365PropertiesSettings customizedValue;
		
		/// <summary>Initializes a new instance of the <see cref="O365PropertiesSettingsCustomization"/> class.</summary>
		/// <param name="overrideDefaults">Determines whether <paramref name="customizedValue"/> is used, or some of the default settings are used.</param>
		/// <param name="customizedValue">Settings.</param>
		public O365PropertiesSettingsCustomization(bool overrideDefaults, O365PropertiesSettings customizedValue)
		{
			// Null throws even when the defaults are used, so consumers need no null check on
			// CustomizedValue.
			if (customizedValue == null)
			{
				throw new ArgumentNullException("customizedValue");
			}
			this.overrideDefaults = overrideDefaults;
			this.customizedValue = customizedValue;
		}

		/// <summary>Gets a value indicating whether <see cref="CustomizedValue"/> is used, or some of the default settings are used.</summary>
		public bool OverrideDefaults
		{
			get { return overrideDefaults; }
		}

		/// <summary>Gets O365 property parameters and settings.</summary>
		/// <returns>Settings.</returns>
		public O365PropertiesSettings CustomizedValue
		{
			get { return customizedValue; }
		}	
	}
}
