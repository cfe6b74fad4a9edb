using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// A simple name/value pair (a KeyValuePair analog).
    /// </summary>
    [ComVisible(true)]
    [Guid("8C59610E-11D3-5886-9713-0CE693912734")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIKeyStringItem
    {
        string Key { get; set; }

        string Value { get; set; }
    }
}
