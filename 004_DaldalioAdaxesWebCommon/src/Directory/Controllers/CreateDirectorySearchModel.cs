namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
	using Daldalio.Adaxes.Web.Common.Directory.Search;

	/// <summary>
	/// The directory search data model for Object Picker.
	/// </summary>
	public class CreateDirectorySearchModel
	{
		/// <summary>
		/// Unlike the other request models this one is mutable, so binding may set values after
		/// construction.
		/// </summary>
		private DirectorySearchScope scope;
		private DirectoryObjectFetchParametersClientData select;
		private string objectName;
		private string ldapFilter;
		private int pageSize;
		private int sizeLimit;

		/// <summary>
		/// Initializes a new instance of the <see cref="CreateDirectorySearchModel" /> class.
		/// </summary>
		/// <param name="scope">The search scope.</param>
		/// <param name="select">The select.</param>
		/// <param name="objectName">Name of the object.</param>
		/// <param name="ldapFilter">The LDAP filter.</param>
		/// <param name="pageSize">Size of the page.</param>
		/// <param name="sizeLimit">The size limit.</param>
		public CreateDirectorySearchModel(DirectorySearchScope scope,
			DirectoryObjectFetchParametersClientData select, string objectName, string ldapFilter,
			int pageSize, int sizeLimit)
		{
			// No range checks: page size and size limit are passed on to the searcher exactly as
			// received.
			this.scope = scope;
			this.select = select;
			this.objectName = objectName;
			this.ldapFilter = ldapFilter;
			this.pageSize = pageSize;
			this.sizeLimit = sizeLimit;
		}

		/// <summary>
		/// The search scope.
		/// </summary>
		public DirectorySearchScope Scope
		{
			get { return this.scope; }
			set { this.scope = value; }
		}

		/// <summary>
		/// Gets or sets the fetch parameters for directory objects.
		/// </summary>
		/// <value>
		/// The select.
		/// </value>
		public DirectoryObjectFetchParametersClientData Select
		{
			get { return this.select; }
			set { this.select = value; }
		}

		/// <summary>
		/// Search directory object by specified name e.g., SAM or DN
		/// </summary>
		public string ObjectName
		{
			get { return this.objectName; }
			set { this.objectName = value; }
		}

		/// <summary>
		/// LDAP search filter.
		/// </summary>
		public string LdapFilter
		{
			get { return this.ldapFilter; }
			set { this.ldapFilter = value; }
		}

		/// <summary>
		/// Requested page size.
		/// </summary>
		public int PageSize
		{
			get { return this.pageSize; }
			set { this.pageSize = value; }
		}

		/// <summary>
		/// Search results size limit.
		/// </summary>
		public int SizeLimit
		{
			get { return this.sizeLimit; }
			set { this.sizeLimit = value; }
		}
	}
}
