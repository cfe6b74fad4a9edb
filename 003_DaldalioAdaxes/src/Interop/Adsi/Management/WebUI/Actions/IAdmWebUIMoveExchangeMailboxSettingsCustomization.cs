using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Represents the  customization of settings of the  WebUI.Actions.AdmWebUIMoveExchangeMailboxAction action configuration object that can be customized with WebUI.Base.AdmWebUIMoveExchangeMailboxSettings objects.
    /// </summary>
    [ComVisible(true)]
    [Guid("31624FF7-746C-5490-96EE-50D1E923130B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMoveExchangeMailboxSettingsCustomization
    {
        bool OverrideDefaults { get; set; }

        IAdmWebUIMoveExchangeMailboxSettings CustomizedValue { get; set; }
    }
}
