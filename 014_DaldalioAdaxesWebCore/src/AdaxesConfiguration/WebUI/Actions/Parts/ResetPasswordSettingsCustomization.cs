/*
 * Pairs an override flag with a ResetPasswordSettings value, and requires the value only when the
 * flag is true.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public class ResetPasswordSettingsCustomization
    {
        private readonly bool overrideDefaults;

        private ResetPasswordSettings customizedValue;

        public ResetPasswordSettingsCustomization(bool overrideDefaults, [CanBeNull]ResetPasswordSettings customizedValue)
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
        public ResetPasswordSettings CustomizedValue => customizedValue;
    }
}
