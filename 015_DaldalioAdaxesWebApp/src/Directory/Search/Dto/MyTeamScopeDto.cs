/*
 * Search scope marker whose hiding TypeName constant is "MyTeam".
 */
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Dto;

public class MyTeamScopeDto : DirectorySearchScopeDto {
    public new const string TypeName = "MyTeam";
}
