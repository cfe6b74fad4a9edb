using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// A home page action that moves an Exchange mailbox.
    /// </summary>
    [ComVisible(true)]
    [Guid("43CB70B5-06B4-570D-91C0-ED6176038371")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMoveExchangeMailboxAction : IAdmWebUIAction
    {
        IAdmWebUIMoveExchangeMailboxSettingsCustomization ParametersCustomization { get; }

        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
