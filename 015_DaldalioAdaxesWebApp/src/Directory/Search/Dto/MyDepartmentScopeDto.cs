/*
 * Search scope marker whose hiding TypeName constant is "MyDepartment".
 */
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Dto;

public class MyDepartmentScopeDto : DirectorySearchScopeDto {
    public new const string TypeName = "MyDepartment";
}
