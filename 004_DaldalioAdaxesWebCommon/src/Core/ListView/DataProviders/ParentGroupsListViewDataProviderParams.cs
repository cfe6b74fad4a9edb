/*
 * Holds settings for the parent groups provider: a directory object key, an indirect-membership
 * flag and a group-types search scope. Its ProviderType is fixed to ParentGroups.
 */
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Directory.Search;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
    /// <summary>
	/// Params of ParentGroupsListViewDataProvider
	/// </summary>
	public class ParentGroupsListViewDataProviderParams : ListViewDataProviderParams
    {
        /// <summary>
        /// The class has no constructor, so these fields stay null, false and null until their
        /// setters are called.
        /// </summary>
        private DirectoryObjectKey directoryObject;
        private bool indirectMembership;
        private GroupTypesSearchScopeDescriptor includeOnly;

        /// <summary>
        /// Always returns ParentGroups, which the params converter maps back to this class.
        /// </summary>
        public override ListViewDataProviderType ProviderType
        {
            get { return ListViewDataProviderType.ParentGroups; }
        }

        /// <summary>
		/// Gets or sets DirectoryObject.
		/// </summary>
		public DirectoryObjectKey DirectoryObject
        {
            get { return directoryObject; }
            set { directoryObject = value; }
        }

        /// <summary>
		/// Gets or sets IndirectMembership.
		/// </summary>
		public bool IndirectMembership
        {
            get { return indirectMembership; }
            set { indirectMembership = value; }
        }

        /// <summary>
		/// Gets or sets IncludeOnly.
		/// </summary>
		public GroupTypesSearchScopeDescriptor IncludeOnly
        {
            get { return includeOnly; }
            set { includeOnly = value; }
        }
    }
}
