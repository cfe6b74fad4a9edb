/*
 * Builds IDirectorySearcher instances from a search scope, object-creation parameters and an LDAP
 * filter; one overload also takes an object name.
 */
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
    public interface IDirectorySearcherFactory
    {
        IDirectorySearcher CreateSearcher(DirectorySearchScope scope, CreateDirectoryObjectParameters createObjectParams, string objectName, string ldapFilter);
        IDirectorySearcher CreateSearcher(DirectorySearchScope scope, CreateDirectoryObjectParameters createObjectParams, string ldapFilter);
    }
}
