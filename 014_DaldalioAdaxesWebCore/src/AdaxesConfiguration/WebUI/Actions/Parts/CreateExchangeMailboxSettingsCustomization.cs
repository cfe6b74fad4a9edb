/*
 * Pairs an override flag with CreateExchangeMailboxSettings, following the same rule as the other
 * customization classes. The settings value is mandatory only when overrideDefaults is true.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    using System;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange;

    public class CreateExchangeMailboxSettingsCustomization
    {
        private readonly bool overrideDefaults;

        private CreateExchangeMailboxSettings customizedValue;

        public CreateExchangeMailboxSettingsCustomization(
            bool overrideDefaults,
            CreateExchangeMailboxSettings customizedValue)
        {
            // For example, (true, null) throws, while (false, null) is accepted. A non-null value
            // is kept even when the flag is false.
            if (overrideDefaults && customizedValue == null)
            {
                throw new ArgumentNullException("customizedValue");
            }

            this.overrideDefaults = overrideDefaults;
            this.customizedValue = customizedValue;
        }

        public bool OverrideDefaults
        {
            get { return this.overrideDefaults; }
        }

        public CreateExchangeMailboxSettings CustomizedValue
        {
            get { return this.customizedValue; }
        }
    }
}
