using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Contains settings that are used to update the customized create Exchange mailbox settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("BC6880E1-05F0-5988-9027-E8B1FF061F2A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICreateExchangeMailboxSettingsCustomization
    {
        bool OverrideDefaults { get; set; }

        IAdmWebUICreateExchangeMailboxSettings CustomizedValue { get; set; }
    }
}
