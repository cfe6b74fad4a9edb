/*
 * Handles one Boolean attribute by passing user input, directory values and values being written
 * through the inherited ConvertToBoolean.
 */
namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// Represents a handler for a property kept in one attribute of Boolean syntax.
    /// </summary>
    internal class BooleanPropertyValueProcessor : SingleDirectoryAttributePropertyValueProcessor
    {
        public BooleanPropertyValueProcessor(string directoryAttribute)
            : base(directoryAttribute)
        { }

        protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
        {
            return ConvertToBoolean(arbitraryValue);
        }

        protected override object ConvertFromDirectoryValue(object directoryValue, AdsConnection connection)
        {
            // A missing directory value stays null instead of turning into false, so an unset
            // attribute does not read as false.
            return directoryValue == null ? null : (object)ConvertToBoolean(directoryValue);
        }

        protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
        {
            return ConvertToBoolean(propertyValue);
        }
    }
}
