/*
 * Declares the dual COM interface for the Web interface restore object operation. It adds only its
 * settings object to IAdmWebUIOperation2.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Web interface restore object operation.
    /// </summary>
    [ComVisible(true)]
    [Guid("5AE79462-368A-58AC-89B7-E943687B0DCE")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIRestoreObjectOperation : IAdmWebUIOperation2
    {
        IAdmWebUIRestoreObjectSettings Parameters { get; set; }
    }
}
