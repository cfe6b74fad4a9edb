namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
	/// <summary>
	/// Provides the required functionality for converting Adaxes criteria to specific criteria.
	/// </summary>
	internal class AzureADConvertCriteriaContext : ConvertCriteriaContext
	{
		/// <summary>
		/// Kept only so callers can reach the store through BackendStore; this class itself never
		/// reads it.
		/// </summary>
		private readonly AzureADObjectBackendStore backendStore;

		/// <summary>
		/// Initializes a new instance of the <see cref="AzureADConvertCriteriaContext"/>
		/// class.
		/// </summary>
		/// <param name="searchBaseDN">The search base DN.</param>
		/// <param name="backendStore">The backend store.</param>
		/// <param name="sharedData">The shared data.</param>
		public AzureADConvertCriteriaContext(string searchBaseDN, AzureADObjectBackendStore backendStore, 
			Adsi.Search.SearchResultSourceSharedData sharedData)
			: base(searchBaseDN, sharedData)
		{
			this.backendStore = backendStore;
		}

		/// <summary>
		/// Gets the directory type of the search data source.
		/// </summary>
		/// <value>
		/// The directory type of the search data source.
		/// </value>
		public override DirectoryType DirectoryType => DirectoryType.AzureAD;

		/// <summary>
		/// Gets the property values.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="property">The property.</param>
		public override T[] GetPropertyValues<T>(Adsi.AdsPath path, string property)
		{
			// Values are read through the shared Azure AD connector with a fresh operation context
			// on every call, not from the backend store this context holds.
			return DirectoryConnectorProvider.Instance.AzureADConnector.GetPropertyValues<T>(
				path, property, new DirectoryConnectorOperationContext()
			);
		}

		public AzureADObjectBackendStore BackendStore => backendStore;
	}
}
