/*
 * Stateless search scope identified by the TypeName string "MyTeam".
 */
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes
{
    public class MyTeamDirectorySearchScope : DirectorySearchScope
    {
        public const string TypeName = "MyTeam";
    }
}
