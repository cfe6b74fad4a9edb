using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which executes a custom command specified by the its id.
    /// </summary>
    [ComVisible(true)]
    [Guid("E446925D-328B-5ECA-9D3E-47E17EFC3B8D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICustomCommandAction2 : IAdmWebUICustomCommandAction
    {
        void PingIAdmWebUICustomCommandAction2();
    }
}
