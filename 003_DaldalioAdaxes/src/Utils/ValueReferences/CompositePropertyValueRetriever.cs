using System;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Allows getting a value equal composition of property values in retrievers.
	/// </summary>
	public class CompositePropertyValueRetriever : PropertyValueRetriever
	{
		private readonly IPropertyValueRetriever[] retrievers;


		/// <summary>
		/// Initializes a new instance of the <see cref="CompositePropertyValueRetriever" /> class
		/// with specified sequence of retrievers.
		/// </summary>
		/// <param name="retrievers">Sequence of retrievers.</param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="retrievers" /> is null.</exception>
		public CompositePropertyValueRetriever(params IPropertyValueRetriever[] retrievers)
		{
			if (retrievers == null) throw new ArgumentNullException("retrievers");

			// The array is copied so that later changes to the caller's params array cannot change
			// which retrievers are asked, or in what order.
			this.retrievers = new IPropertyValueRetriever[retrievers.Length];
			retrievers.CopyTo(this.retrievers, 0);
		}


		#region PropertyValueRetriever Members

		/// <summary>
		/// Gets array of property values (multivalued).
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		/// <returns>Array of property values or <b>null</b> if property with specified name cannot be found.</returns>
		public override object[] GetPropertyValues(string propertyName)
		{
			// Retrievers are asked in array order and the first non-null answer wins, so earlier
			// retrievers take precedence. The name is not checked here; each retriever applies its
			// own rules. With no retrievers, the result is always null.
			foreach (IPropertyValueRetriever retriever in retrievers)
			{
				object[] propertyValues = retriever.GetPropertyValues(propertyName);
				if (propertyValues != null)
				{
					return propertyValues;
				}
			}

			return null;
		}

		#endregion
	}
}
