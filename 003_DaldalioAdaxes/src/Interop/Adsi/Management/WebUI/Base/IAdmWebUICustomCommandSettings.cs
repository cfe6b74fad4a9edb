using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Settings of a custom command in the Web interface, with its parameter settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("FEC2099A-8584-59BD-B978-DDDF532B15E2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICustomCommandSettings
    {
        IAdmWebUICustomCommandParameterSetting[] Parameters { get; set; }
    }
}
