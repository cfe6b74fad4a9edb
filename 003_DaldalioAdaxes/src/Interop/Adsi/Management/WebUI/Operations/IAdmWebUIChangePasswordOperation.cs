/*
 * Extends the base IAdmWebUIOperation rather than IAdmWebUIOperation2 and adds one read-write
 * custom message. The password self-service component holds the same message type.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Web interface change password operation.
    /// </summary>
    [ComVisible(true)]
    [Guid("E71E5947-D8AC-53A6-8610-8B87A78CD437")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIChangePasswordOperation : IAdmWebUIOperation
    {
        IAdmWebUICustomMessage CustomMessage { get; set; }
    }
}
