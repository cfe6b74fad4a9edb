/*
 * Converts sizes that are not "unlimited". The inherited UnlimitedValuePSPropertyConverter handles
 * the unlimited case before these two methods are reached.
 */
using System.Globalization;
using System.Management.Automation;

using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal class ByteQuantifiedSizePSPropertyConverter : UnlimitedValuePSPropertyConverter
	{
		private static readonly ByteQuantifiedSizePSPropertyConverter instance =
			new ByteQuantifiedSizePSPropertyConverter();

		protected override object ConvertToPowerShellNotUnlimitedValue(object value)
		{
			// Sends PowerShell the plain byte count rather than the ByteQuantifiedSize object.
			return ((ByteQuantifiedSize)value).Bytes;
		}

		protected override object ConvertFromPowerShellNotUnlimitedValue(object psValue)
		{
			// The PowerShell value is converted to an invariant-culture string first, so what
			// ByteQuantifiedSize.Parse accepts decides which inputs succeed.
			return ByteQuantifiedSize.Parse(
				(string)LanguagePrimitives.ConvertTo(psValue, typeof(string), CultureInfo.InvariantCulture));
		}

		public static ByteQuantifiedSizePSPropertyConverter Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
