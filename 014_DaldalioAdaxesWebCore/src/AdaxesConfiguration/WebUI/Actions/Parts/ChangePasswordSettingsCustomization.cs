/*
 * Pairs an override flag with ChangePasswordSettings. The settings are required only when the flag
 * is set; otherwise they may be null, or present and ignored by the flag.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    using System;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;

    public class ChangePasswordSettingsCustomization
    {
        private readonly bool overrideDefaults;

        private ChangePasswordSettings customizedValue;

        public ChangePasswordSettingsCustomization(bool overrideDefaults, ChangePasswordSettings customizedValue)
        {
            // For example, (true, null) throws, while (false, null) and (false, settings) are both
            // accepted and stored as given.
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

        public ChangePasswordSettings CustomizedValue
        {
            get { return this.customizedValue; }
        }
    }
}
