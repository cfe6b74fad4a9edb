using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// One property shown in a section, with optional parameters of its editor.
    /// </summary>
    [ComVisible(true)]
    [Guid("2E6D52A7-CD2C-515E-BDF6-0740DB65D9D8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryPropertiesSectionItem
    {
        string Name { get; set; }

        IAdmWebUIDirectoryPropertiesSectionItemParams Parameters { get; set; }

        IAdmWebUIDirectoryPropertiesSectionItemParams CreateParameters(ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM typeArg);
    }
}
