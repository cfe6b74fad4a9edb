/*
 * Boolean processor for an attribute that stores the opposite of the property. Values are negated
 * both when converted from arbitrary input and when written to the directory, so true is stored as
 * false.
 */
namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
	internal class BooleanInverterPropertyValueProcessor : BooleanPropertyValueProcessor
	{
		public BooleanInverterPropertyValueProcessor(string directoryAttribute)
			: base(directoryAttribute)
		{ }

		protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
		{
			return !ConvertToBoolean(arbitraryValue);
		}

		protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
		{
			return !ConvertToBoolean(propertyValue);
		}
	}
}
