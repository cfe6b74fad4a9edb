using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Web interface directory properties section item multiline params.
    /// </summary>
    [ComVisible(true)]
    [Guid("2C9D8361-6382-523B-A54E-6776F562496F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryPropertiesSectionItemMultilineParams
    {
        bool UseMultilineEditor { get; set; }
    }
}
