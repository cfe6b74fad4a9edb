using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Second version of the DN property parameters: callers test for it before they use the
    /// columns customization and its ping, which IAdmWebUIDirectoryPropertiesSectionItemDNParams
    /// declares.
    /// </summary>
    [ComVisible(true)]
    [Guid("E56F1DE6-F62A-4482-B5DD-5D686904CA0F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryPropertiesSectionItemDNParams2 : IAdmWebUIDirectoryPropertiesSectionItemDNParams
    {
    }
}
