using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to enable account which is the current target in the action context.
    /// </summary>
    [ComVisible(true)]
    [Guid("C7952D63-C826-5FDD-8E4B-C321C2298DA2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIEnableAccountAction : IAdmWebUIAction
    {
        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
