/*
 * Group-type filter extended with the directory object keys whose direct parent groups are
 * searched.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters
{
    public class DirectParentGroupsDirectorySearchScopeFilter : GroupTypesDirectorySearchScopeFilter
    {
        /// <summary>
        /// The new keyword hides the inherited TypeName constant, so this type has its own
        /// identifier.
        /// </summary>
        public new const string TypeName = "DirectParentGroups";

        private DirectoryObjectKey[] directoryObjects;

        public DirectoryObjectKey[] DirectoryObjects
        {
            get { return directoryObjects; }
            set { directoryObjects = value; }
        }
    }
}
