/*
 * Base for property converters whose values have an "unlimited" form. It maps the subclass's
 * UnlimitedValue to and from the word "unlimited" and hands every other value to the two abstract
 * methods. Both public conversions are sealed, so subclasses control only ordinary values and, by
 * overriding UnlimitedValue, the sentinel.
 */
using System;
using System.Globalization;
using System.Management.Automation;

using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal abstract class UnlimitedValuePSPropertyConverter : PSPropertyConverter
    {
        private const string UnlimitedString = "unlimited";

        protected abstract object ConvertToPowerShellNotUnlimitedValue(object value);
        protected abstract object ConvertFromPowerShellNotUnlimitedValue(object psValue);

        public sealed override object ConvertToPowerShell(object value)
        {
            // With the default UnlimitedValue of null, a null value becomes "unlimited".
            if (object.Equals(this.UnlimitedValue, value))
            {
                return UnlimitedString;
            }
            else
            {
                return this.ConvertToPowerShellNotUnlimitedValue(value);
            }
        }

        public sealed override object ConvertFromPowerShell(object psValue)
        {
            string stringValue = (string)LanguagePrimitives.ConvertTo(psValue, typeof(string), CultureInfo.InvariantCulture);

            // Matching ignores case, so "Unlimited" and "UNLIMITED" both give UnlimitedValue.
            // Other input goes to the subclass as the original psValue, not as the converted
            // string.
            if (StringComparer.OrdinalIgnoreCase.Equals(stringValue, UnlimitedString))
            {
                return this.UnlimitedValue;
            }
            else
            {
                return this.ConvertFromPowerShellNotUnlimitedValue(psValue);
            }
        }

        protected virtual object UnlimitedValue
        {
            get
            {
                return null;
            }
        }
    }
}
