namespace Daldalio.Adaxes.Utils {
	
    /// <summary>
    /// Provides an interface to get property value.
    /// </summary>
    public interface IPropertyValueRetriever {

        /// <summary>
        /// Returns property values by specified property name.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <returns>Collection of property values or empty array.</returns>
        object[] GetPropertyValues(string propertyName);
    }//interface
}//ns
