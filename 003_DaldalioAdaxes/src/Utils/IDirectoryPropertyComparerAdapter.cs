namespace Daldalio.Adaxes.Utils {
	
    /// <summary>
    /// Represents an adapter which allows a property comparer to extract 
    /// some data from a property of any type.
    /// </summary>
    /// <typeparam name="T">The type of the property to extract data from.</typeparam>
    public interface IDirectoryPropertyComparerAdapter<T> {
        
        /// <summary>
        /// Gets the name of the specified property.
        /// </summary>
        /// <param name="property">A property whose name to get.</param>
        /// <returns>The name of the specified property.</returns>
        string GetName(T property);
        
        /// <summary>
        /// Gets the display name of the specified property.
        /// </summary>
        /// <param name="property">A property whose display name to get.</param>
        /// <returns>The display name of the specified property.</returns>
        string GetDisplayName(T property);
        
        /// <summary>
        /// Gets the weight of the specified property.
        /// </summary>
        /// <param name="property">A property whose weight to get.</param>
        /// <returns>The weight of the specified property.</returns>
        int GetWeight(T property);
    }//interface
}//ns
