/*
 * Include-only filter for container objects. IncludeOUOnly limits results to organizational units,
 * while IncludeContainersMode chooses how plain container objects are treated when that flag is
 * off.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
    public class ContainersDirectorySearchScopeFilter: DirectorySearchScopeFilter
    {
        public const string TypeName = "Containers";

        private bool includeOUOnly;
        private IncludeContainersMode includeContainersMode;

        public bool IncludeOUOnly
        {
            get { return includeOUOnly; }
            set { includeOUOnly = value; }
        }
        public IncludeContainersMode IncludeContainersMode
        {
            get { return includeContainersMode; }
            set { includeContainersMode = value; }
        }
    }
}
