using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Stored through XML serialization; the interface-typed Parameters is ignored and ParametersInternal carries the concrete array.
    /// </summary>
    [ComVisible(true)]
    [Guid("FEC2099A-8584-59BD-B978-DDDF532B15E2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICustomCommandSettings
    {
        IAdmWebUICustomCommandParameterSetting[] Parameters { get; set; }
    }
}
