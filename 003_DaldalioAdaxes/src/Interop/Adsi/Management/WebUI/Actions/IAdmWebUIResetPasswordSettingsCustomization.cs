using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Represents the  customization of settings of the  WebUI.Actions.AdmWebUIResetPasswordAction action configuration object that can be customized with WebUI.Base.AdmWebUIResetPasswordSettings objects.
    /// </summary>
    [ComVisible(true)]
    [Guid("04F6B5C7-ADA9-5F19-A9BC-4B1D79C8BA40")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIResetPasswordSettingsCustomization
    {
        bool OverrideDefaults { get; set; }

        IAdmWebUIResetPasswordSettings CustomizedValue { get; set; }
    }
}
