using Daldalio.Adaxes.Web.Core.ListView.DataProviders;

namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
    /// <summary>
    /// Parameters for creating directory search list view data provider.
    /// </summary>
    public class DirectorySearchListViewDataProviderParams : ListViewDataProviderParams
    {
        /// <summary>
        /// Parameters type name
        /// </summary>
        public const string TypeName = "DirectorySearch";

        /// <summary>
        /// Immutable, so one instance can describe a search for as long as the list view uses it.
        /// </summary>
        private readonly Dto.DirectorySearchScopeDto scope;
        private readonly string objectName;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectorySearchListViewDataProviderParams"/> class.
        /// </summary>
        public DirectorySearchListViewDataProviderParams(Dto.DirectorySearchScopeDto scope, string objectName)
        {
            // Null is allowed for both values: a null scope means all managed domains, and a null
            // name is passed on to the searcher unchanged.
            this.scope = scope;
            this.objectName = objectName;
        }

        /// <summary>
        /// Directories to search.
        /// </summary>
        /// <value>
        ///   <c>null</c> - all managed domains <br />
        ///   <c>empty array</c> - nothing <br />
        ///   <c>array of directory object guids</c> - search in all and child objects for the specified
        ///      directory objects.
        /// </value>
        public Dto.DirectorySearchScopeDto Scope
        {
            get { return this.scope; }
        }

        /// <summary>
        /// Name of objects, supports wildcards (asterisks "*" for multiple characters, question marks "?"
        /// for single character wildcards).
        /// </summary>
        /// <example>"a*bc", "abc?d"</example>
        public string ObjectName
        {
            get { return this.objectName; }
        }
    }
}
