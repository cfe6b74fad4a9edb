/*
 * Pairs an override flag with a MoveExchangeMailboxSettings value, and requires the value only
 * when the flag is true.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public class MoveExchangeMailboxSettingsCustomization
    {
        private readonly bool overrideDefaults;

        private MoveExchangeMailboxSettings customizedValue;

        public MoveExchangeMailboxSettingsCustomization(bool overrideDefaults, [CanBeNull]MoveExchangeMailboxSettings customizedValue)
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
        public MoveExchangeMailboxSettings CustomizedValue => customizedValue;
    }
}
