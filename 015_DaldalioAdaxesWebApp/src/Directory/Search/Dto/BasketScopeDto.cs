/*
 * Search scope marker whose hiding TypeName constant is "Basket".
 */
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Dto;

public class BasketScopeDto : DirectorySearchScopeDto {
    public new const string TypeName = "Basket";
}
