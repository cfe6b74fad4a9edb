/*
 * Pairs an override flag with an O365PropertiesSettings value, and requires the value only when
 * the flag is true.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.O365;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public class O365PropertiesSettingsCustomization
    {
        private readonly bool overrideDefaults;

        private O365PropertiesSettings customizedValue;

        public O365PropertiesSettingsCustomization(bool overrideDefaults, [CanBeNull]O365PropertiesSettings customizedValue)
        {
            // Example: (true, null) throws ArgumentNullException, while (false, null) stores null
            // and CustomizedValue then returns null.
            if (overrideDefaults && customizedValue == null)
                throw new ArgumentNullException("customizedValue");

            this.overrideDefaults = overrideDefaults;
            this.customizedValue = customizedValue;
        }

        public bool OverrideDefaults => overrideDefaults;

        [NotNull]
        public O365PropertiesSettings CustomizedValue => customizedValue;
    }
}
