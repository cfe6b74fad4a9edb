using Daldalio.Adaxes.Web.Common.Configuration.Base;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	/// <summary>Stores custom command execution parameters and settings.</summary>
	public class CustomCommandSettingsCustomization
	{
		/// <summary>
		/// This class is not marked Serializable, unlike most sibling customization classes.
		/// </summary>
		private readonly bool overrideDefaults;
		private readonly CustomCommandSettings customizedValue;
		
		/// <summary>Initializes a new instance of the <see cref="CustomCommandSettingsCustomization"/> class.</summary>
		/// <param name="overrideDefaults">Determines whether <paramref name="customizedValue"/> is used, or the default settings are used.</param>
		/// <param name="customizedValue">Settings.</param>
		public CustomCommandSettingsCustomization(bool overrideDefaults, CustomCommandSettings customizedValue)
		{
			this.overrideDefaults = overrideDefaults;
			// Unlike the sibling customizations, null does not throw. It is replaced with a
			// CustomCommandSettings built from null, so CustomizedValue is still never null.
			this.customizedValue = customizedValue ?? new CustomCommandSettings(null); 
		}

		/// <summary>Gets a value indicating whether <see cref="CustomizedValue"/> is used, or the default settings are used.</summary>
		public bool OverrideDefaults
		{
			get { return overrideDefaults; }
		}

		/// <summary>Gets custom command execution parameters and settings.</summary>
		/// <returns>Settings.</returns>
		public CustomCommandSettings CustomizedValue
		{
			get { return customizedValue; }
		}
	}
}
