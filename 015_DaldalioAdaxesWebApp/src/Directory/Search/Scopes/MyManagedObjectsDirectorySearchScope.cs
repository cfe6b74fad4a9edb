/*
 * Stateless search scope identified by TypeName "MyManagedObjects".
 */
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes
{
    public class MyManagedObjectsDirectorySearchScope : DirectorySearchScope
    {
        public const string TypeName = "MyManagedObjects";
    }
}
