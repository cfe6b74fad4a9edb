using System;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	/// <summary>Stores mailbox move parameters and settings.</summary>
	[Serializable]
	public class MoveExchangeMailboxSettingsCustomization
	{
		/// <summary>
		/// When false, some of the default settings are used rather than all of customizedValue.
		/// </summary>
		private readonly bool overrideDefaults;
		private MoveExchangeMailboxSettings customizedValue;
		
		/// <summary>Initializes a new instance of the <see cref="MoveExchangeMailboxSettingsCustomization"/> class.</summary>
		/// <param name="overrideDefaults">Determines whether <paramref name="customizedValue"/> is used, or some of the default settings are used.</param>
		/// <param name="customizedValue">Settings.</param>
		public MoveExchangeMailboxSettingsCustomization(bool overrideDefaults, MoveExchangeMailboxSettings customizedValue)
		{
			// Required whatever overrideDefaults is; CustomizedValue is never null afterwards.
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

		/// <summary>Gets mailbox move parameters and settings.</summary>
		/// <returns>Settings.</returns>
		public MoveExchangeMailboxSettings CustomizedValue
		{
			get { return customizedValue; }
		}	
	}
}
