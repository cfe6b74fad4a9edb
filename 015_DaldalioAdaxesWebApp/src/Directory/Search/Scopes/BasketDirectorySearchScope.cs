/*
 * Search scope with no state of its own, identified by the TypeName string "Basket".
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes
{
    public class BasketDirectorySearchScope : DirectorySearchScope
    {
        public const string TypeName = "Basket";
    }
}
