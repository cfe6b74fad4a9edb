using System;
using Daldalio.Adaxes.Web.Common.Configuration.Base;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	/// <summary>Stores deleted object restore parameters and settings.</summary>
	public class RestoreObjectSettingsCustomization
	{
		/// <summary>
		/// Not marked Serializable, unlike most sibling customization classes.
		/// </summary>
		private readonly bool overrideDefaults;
		private RestoreObjectSettings customizedValue;
		
		/// <summary>Initializes a new instance of the <see cref="RestoreObjectSettingsCustomization"/> class.</summary>
		/// <param name="overrideDefaults">Determines whether <paramref name="customizedValue"/> is used, or the default settings are used.</param>
		/// <param name="customizedValue">Settings.</param>
		public RestoreObjectSettingsCustomization(bool overrideDefaults, RestoreObjectSettings customizedValue)
		{
			// Required even when overrideDefaults is false, so CustomizedValue is always
			// available.
			if (customizedValue == null)
			{
				throw new ArgumentNullException("customizedValue");
			}
			this.overrideDefaults = overrideDefaults;
			this.customizedValue = customizedValue;
		}

		/// <summary>Gets a value indicating whether <see cref="CustomizedValue"/> is used, or the default settings are used.</summary>
		public bool OverrideDefaults
		{
			get { return overrideDefaults; }
		}

		/// <summary>Gets deleted object restore parameters and settings.</summary>
		/// <returns>Settings.</returns>
		public RestoreObjectSettings CustomizedValue
		{
			get { return customizedValue; }
		}	
	}
}
