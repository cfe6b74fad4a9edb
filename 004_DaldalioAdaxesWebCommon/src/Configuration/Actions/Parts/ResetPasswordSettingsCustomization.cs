using System;
using Daldalio.Adaxes.Web.Common.Configuration.Base;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	/// <summary>Stores password reset parameters and settings.</summary>
	[Serializable]
	public class ResetPasswordSettingsCustomization
	{
		/// <summary>
		/// When false, the default reset settings are used instead of customizedValue.
		/// </summary>
		private readonly bool overrideDefaults;
		private ResetPasswordSettings customizedValue;
		
		/// <summary>Initializes a new instance of the <see cref="ResetPasswordSettingsCustomization"/> class.</summary>
		/// <param name="overrideDefaults">Determines whether <paramref name="customizedValue"/> is used, or the default settings are used.</param>
		/// <param name="customizedValue">Settings.</param>
		public ResetPasswordSettingsCustomization(bool overrideDefaults, ResetPasswordSettings customizedValue)
		{
			// Required regardless of overrideDefaults; CustomizedValue is never null.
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

		/// <summary>Gets password reset parameters and settings.</summary>
		/// <returns>Settings.</returns>
		public ResetPasswordSettings CustomizedValue
		{
			get { return customizedValue; }
		}	
	}
}
