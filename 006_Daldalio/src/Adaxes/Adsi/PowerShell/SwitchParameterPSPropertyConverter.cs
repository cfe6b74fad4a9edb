/*
 * Converter for switch-style properties: values go to PowerShell unchanged and come back as bool.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell
{
    internal class SwitchParameterPSPropertyConverter : PSPropertyConverter
    {
        private static readonly SwitchParameterPSPropertyConverter instance = new SwitchParameterPSPropertyConverter();

        public override object ConvertToPowerShell(object value)
        {
            return value;
        }

        /// <summary>
        /// Null reads as false. Otherwise the value's text must parse as "True" or "False",
        /// ignoring case; a value whose text is "1" throws FormatException.
        /// </summary>
        public override object ConvertFromPowerShell(object psValue)
        {
            if (psValue == null)
            {
                return false;
            }

            return bool.Parse(psValue.ToString());
        }

        public static SwitchParameterPSPropertyConverter Instance
        {
            get { return instance; }
        }
    }
}
