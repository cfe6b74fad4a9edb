/*
 * Pairs an override flag with a CustomMessage. The constructor rejects a null message only when
 * the flag is true; otherwise it stores the message as given, including null.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public class CustomMessageCustomization
    {
        private readonly bool overrideDefaults;

        private CustomMessage customizedValue;

        public CustomMessageCustomization(bool overrideDefaults, [CanBeNull]CustomMessage customizedValue)
        {
            // Example: (true, null) throws ArgumentNullException before any field is set, while
            // (false, null) is accepted.
            if (overrideDefaults && customizedValue == null)
                throw new ArgumentNullException("customizedValue");

            this.overrideDefaults = overrideDefaults;
            this.customizedValue = customizedValue;
        }

        public bool OverrideDefaults => overrideDefaults;

        [NotNull]
        public CustomMessage CustomizedValue => customizedValue;
    }
}
