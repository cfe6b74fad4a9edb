namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Defines default implementation of <see cref="IPropertyValueRetriever"/>
	/// interface that is worth to be inherited from.
	/// </summary>
	public abstract class PropertyValueRetriever : IPropertyValueRetriever
	{
		#region Constructors
		
		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyValueRetriever"/> class.
		/// </summary>
		protected PropertyValueRetriever()
		{
		}
		#endregion

		#region IPropertyValueRetriever implementation

		/// <summary>
		/// Retrieves the values of the specified directory property.
		/// </summary>
		/// <param name="propertyName">Name of the directory property.</param>
		/// <returns>Values of the property.</returns>
		public abstract object[] GetPropertyValues(string propertyName);

		#endregion IPropertyValueRetriever implementation
	}
}
