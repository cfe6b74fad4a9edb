namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// Represents the handler of a property no descriptor knows: the property is the directory
    /// attribute of the same name, and values pass unchanged both ways.
    /// </summary>
    internal class DefaultPropertyValueProcessor : SingleDirectoryAttributePropertyValueProcessor
    {
        public DefaultPropertyValueProcessor(string directoryAttribute)
            : base(directoryAttribute)
        { }

        protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
        {
            return arbitraryValue;
        }

        protected override object ConvertFromDirectoryValue(object directoryValue, AdsConnection connection)
        {
            return directoryValue;
        }

        protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
        {
            return propertyValue;
        }
    }
}
