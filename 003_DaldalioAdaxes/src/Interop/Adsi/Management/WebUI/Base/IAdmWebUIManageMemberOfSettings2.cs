using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Settings for editing the groups an object belongs to.
    /// </summary>
    [ComVisible(true)]
    [Guid("B7623009-8E3A-56A5-B90F-83EABFC58667")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIManageMemberOfSettings2 : IAdmWebUIManageMemberOfSettings
    {
        IAdmWebUIColumnSettingsCustomization ColumnsCustomization { get; set; }
    }
}
