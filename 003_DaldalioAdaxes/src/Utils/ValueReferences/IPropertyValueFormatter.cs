namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Represents a value formatter.
    /// </summary>
    public interface IPropertyValueFormatter
    {
        /// <summary>
        /// Makes a string representation of the value of specified property.
        /// </summary>
        /// <param name="propertyName">Property to format value for.</param>
        /// <param name="val">Value to format.</param>
        /// <param name="syntaxDetector">Property syntax detector.</param>
        /// <returns>Formatted string.</returns>
        string ConvertToString(string propertyName, object val, IPropertySyntaxDetector syntaxDetector);
    }
}
