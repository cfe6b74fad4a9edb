using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Represents the  customization of settings of the  WebUI.Actions.AdmWebUIChangePasswordAction action configuration object that can be customized with WebUI.Base.AdmWebUIChangePasswordSettings objects.
    /// </summary>
    [ComVisible(true)]
    [Guid("54F163DF-89FE-523E-B423-62E3027B7DD0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIChangePasswordSettingsCustomization
    {
        bool OverrideDefaults { get; set; }

        IAdmWebUIChangePasswordSettings CustomizedValue { get; set; }
    }
}
