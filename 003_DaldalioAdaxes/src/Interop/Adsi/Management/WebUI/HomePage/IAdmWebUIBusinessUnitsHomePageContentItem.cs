using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    ///  Represents the Business Units component of the Web UI Configuration Settings object.
    /// </summary>
    [ComVisible(true)]
    [Guid("40D6978D-349D-5CDF-811E-4FE9C4C74016")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIBusinessUnitsHomePageContentItem : IAdmWebUIHomePageContentItem
    {
        int PageSize { get; set; }
    }
}
