/*
 * Pairs an override flag with a CustomCommandSettings value. A null value is replaced by one built
 * from null, so CustomizedValue is never null, and unlike its sibling classes no combination of
 * arguments throws.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public class CustomCommandSettingsCustomization
    {
        private readonly bool overrideDefaults;

        private readonly CustomCommandSettings customizedValue;

        public CustomCommandSettingsCustomization(bool overrideDefaults, [CanBeNull]CustomCommandSettings customizedValue)
        {
            this.overrideDefaults = overrideDefaults;
            this.customizedValue = customizedValue ?? new CustomCommandSettings(null);
        }

        public bool OverrideDefaults => overrideDefaults;

        [NotNull]
        public CustomCommandSettings CustomizedValue => customizedValue;
    }
}
