using System;
using Daldalio.Adaxes.Web.Common.Configuration.Base;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	/// <summary>Customization of a message settings.</summary>
	[Serializable]
	public class CustomMessageCustomization
	{
		/// <summary>
		/// When false, the default message settings are used and customizedValue is only retained.
		/// </summary>
		private readonly bool overrideDefaults;
		private CustomMessage customizedValue;

		/// <summary>Initializes a new instance of the <see cref="CustomMessageCustomization"/> class.</summary>
		/// <param name="overrideDefaults">Determines whether <paramref name="customizedValue"/> is used, or the default settings are used.</param>
		/// <param name="customizedValue">Settings.</param>
		public CustomMessageCustomization(bool overrideDefaults, CustomMessage customizedValue)
		{
			// Rejected even if overrideDefaults is false; CustomizedValue is always non-null.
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

        /// <summary>Gets custom message settings.</summary>
        /// <returns>Settings.</returns>
        public CustomMessage CustomizedValue
        {
            get { return customizedValue; }
        }
	}
}
