using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface home page header settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("68B18AF2-E81B-5C69-BB83-31F113D6F752")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIHomePageHeaderSettings
    {
        bool DisplayUserInfoEnabled { get; set; }
    }
}
