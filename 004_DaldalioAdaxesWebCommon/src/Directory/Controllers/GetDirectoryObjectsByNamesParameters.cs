namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
	using Daldalio.Adaxes.Web.Common.Directory.Search;

	/// <summary>
	/// Represents the parameters for opertion to get DirectoryObject by names.
	/// </summary>
	public class GetDirectoryObjectsByNamesParameters
	{
		/// <summary>
		/// Immutable after construction; values are set only through the constructor.
		/// </summary>
		private readonly DirectorySearchScope scope;
		private readonly string[] names;
		private readonly DirectoryObjectFetchParametersClientData select;

		/// <summary>
		/// Initializes a new instance of the <see cref="GetDirectoryObjectsByNamesParameters"/> class.
		/// </summary>
		/// <param name="names">The names.</param>
		/// <param name="scope">The search scope.</param>
		/// <param name="select">The select thumbnail and properties for DirectoryObject.</param>
		public GetDirectoryObjectsByNamesParameters(string[] names, DirectorySearchScope scope,
			DirectoryObjectFetchParametersClientData select)
		{
			// No null checks here; consumers must handle a null names array, scope or select.
			this.names = names;
			this.scope = scope;
			this.select = select;
		}

		/// <summary>
		/// The names to be resolved as domain user names.
		/// </summary>
		public string[] Names
		{
			get { return this.names; }
		}

		/// <summary>
		/// The search scope.
		/// </summary>
		public DirectorySearchScope Scope
		{
			get { return this.scope; }
		}

		/// <summary>
		/// Gets the fetch parameters for directory objects.
		/// </summary>
		/// <value>
		/// The select.
		/// </value>
		public DirectoryObjectFetchParametersClientData Select
		{
			get { return this.select; }
		}
	}
}
