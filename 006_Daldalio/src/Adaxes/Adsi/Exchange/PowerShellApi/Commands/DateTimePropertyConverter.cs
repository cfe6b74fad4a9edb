/*
 * Passes DateTime values to PowerShell with an unspecified kind relabelled as local time. Values
 * coming back from PowerShell are left untouched, and the converter is shared through one static
 * instance.
 */
using System;
using PSObject = System.Management.Automation.PSObject;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    /// <summary>
    /// Converts DateTime values localized to local time zone.
    /// </summary>
    internal class DateTimePropertyConverter : PSPropertyConverter
    {
        public override object ConvertToPowerShell(object value)
        {
            if (value == null)
                return null;

            try
            {
                // Unboxing throws InvalidCastException for anything but a boxed DateTime, and the
                // catch below turns that into a pass-through.
                DateTime dt = (DateTime)value;
                // SpecifyKind only relabels: 10:00 Unspecified becomes 10:00 Local with no offset
                // applied, while Utc and Local values return as they are.
                if (dt.Kind == DateTimeKind.Unspecified)
                    return DateTime.SpecifyKind(dt, DateTimeKind.Local);
                return dt;
            }
            catch (InvalidCastException)
            {
                return value;
            }
        }

        public override object ConvertFromPowerShell(object psValue)
        {
            return psValue;
        }

        private static readonly DateTimePropertyConverter instance = new();
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static DateTimePropertyConverter Instance
        {
            get { return instance; }
        }
    }
}
