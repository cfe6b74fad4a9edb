/*
 * Converter that leaves values unchanged on the way to PowerShell and turns results into strings
 * on the way back, used through a single shared instance.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell
{
    using System.Management.Automation;

    internal class StringPSPropertyConverter : PSPropertyConverter
    {
        private static readonly StringPSPropertyConverter instance = new StringPSPropertyConverter();

        public override object ConvertToPowerShell(object value)
        {
            return value;
        }

        /// <summary>
        /// Null stays null and strings pass through. A PSObject is rendered with its ToString, and
        /// anything else is coerced with LanguagePrimitives using invariant culture, so the double
        /// 1.5 becomes "1.5" whatever the machine's culture.
        /// </summary>
        public override object ConvertFromPowerShell(object psValue)
        {
            if (psValue == null)
            {
                return null;
            }

            if (psValue is string)
            {
                return psValue;
            }

            if (psValue is PSObject)
            {
                return psValue.ToString();
            }

            return System.Management.Automation.LanguagePrimitives.ConvertTo(psValue, typeof(string), System.Globalization.CultureInfo.InvariantCulture);
        }

        public static StringPSPropertyConverter Instance
        {
            get { return instance; }
        }
    }
}
