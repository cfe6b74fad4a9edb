/*
 * Include-only filter carrying a raw LDAP filter string, marked Required for data-annotation
 * validation. Its handler ANDs it with other filters.
 */
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
    public class LdapDirectorySearchScopeFilter: DirectorySearchScopeFilter
    {
        public const string TypeName = "Ldap";

        private string ldapFilter;

        [Required]
        public string LdapFilter
        {
            get { return ldapFilter; }
            set { ldapFilter = value; }
        }
    }
}
