namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Provides the ability to retrieve attribute values.
    /// </summary>
    public interface IPropertyValueRetriever
    {
        /// <summary>
        /// Gets the values for the specified multivalued attribute.
        /// </summary>
        /// <param name="propertyName">The attribute name.</param>
        /// <returns>The attribute values.</returns>
        object[] GetPropertyValues(string propertyName);
    }
}
