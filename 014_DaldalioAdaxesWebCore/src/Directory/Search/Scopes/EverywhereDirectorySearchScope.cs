/*
 * Search scope spanning the managed domains, optionally narrowed by an allowed-domain list and
 * with one domain named as default. EverywhereScopeDirectorySearcherBuilder reads both values to
 * choose and order domains.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    public class EverywhereDirectorySearchScope : FilterAwareDirectorySearchScope
    {
        public const string TypeName = "Everywhere";

        private string defaultDomain;
        private string[] allowedDomains;

        public string DefaultDomain
        {
            get { return defaultDomain; }
            set { defaultDomain = value; }
        }
        public string[] AllowedDomains
        {
            get { return allowedDomains; }
            set { allowedDomains = value; }
        }
    }
}
