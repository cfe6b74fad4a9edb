using System;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	/// <summary>Stores mailbox creation parameters and settings.</summary>
	[Serializable]
	public class CreateExchangeMailboxSettingsCustomization
	{
		/// <summary>
		/// When false, customizedValue is kept but the default settings are used instead.
		/// </summary>
		private readonly bool overrideDefaults;
		private CreateExchangeMailboxSettings customizedValue;
		
		/// <summary>Initializes a new instance of the <see cref="CreateExchangeMailboxSettingsCustomization"/> class.</summary>
		/// <param name="overrideDefaults">Determines whether <paramref name="customizedValue"/> is used, or the default settings are used.</param>
		/// <param name="customizedValue">Settings.</param>
		public CreateExchangeMailboxSettingsCustomization(bool overrideDefaults, CreateExchangeMailboxSettings customizedValue)
		{
			// Required regardless of overrideDefaults, so readers never see a null
			// CustomizedValue.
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

		/// <summary>Gets mailbox creation parameters and settings.</summary>
		/// <returns>Settings.</returns>
		public CreateExchangeMailboxSettings CustomizedValue
		{
			get { return customizedValue; }
		}	
	}
}
