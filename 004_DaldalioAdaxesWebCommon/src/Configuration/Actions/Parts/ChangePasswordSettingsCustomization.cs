using System;
using Daldalio.Adaxes.Web.Common.Configuration.Base;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	/// <summary>Stores password change parameters and settings.</summary>
	[Serializable]
	public class ChangePasswordSettingsCustomization
	{
		/// <summary>
		/// When false, the default settings apply, but customizedValue is still required and
		/// stored.
		/// </summary>
		private readonly bool overrideDefaults;
		private ChangePasswordSettings customizedValue;
		
		/// <summary>Initializes a new instance of the <see cref="ChangePasswordSettingsCustomization"/> class.</summary>
		/// <param name="overrideDefaults">Determines whether <paramref name="customizedValue"/> is used, or the default settings are used.</param>
		/// <param name="customizedValue">Settings.</param>
		public ChangePasswordSettingsCustomization(bool overrideDefaults, ChangePasswordSettings customizedValue)
		{
			// Null is rejected even when overrideDefaults is false, so CustomizedValue is never
			// null.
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

		/// <summary>Gets password change parameters and settings.</summary>
		/// <returns>Settings.</returns>
		public ChangePasswordSettings CustomizedValue
		{
			get { return customizedValue; }
		}	
	}
}
