using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to reset multifactor authentication for user which is the current target in the action context.
    /// </summary>
    [ComVisible(true)]
    [Guid("E5E067A7-17E2-5E0C-A553-625B2ADF7785")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIResetMultifactorAuthenticationAction : IAdmWebUIAction
    {
        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
