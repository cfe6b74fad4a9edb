using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to create a mailbox of the Microsoft Exchange Server for the specified user.
    /// </summary>
    [ComVisible(true)]
    [Guid("F0538AFB-8C1F-57FB-B3D3-137047896539")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICreateExchangeMailboxAction : IAdmWebUIAction
    {
        IAdmWebUICreateExchangeMailboxSettingsCustomization ParametersCustomization { get; }

        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
