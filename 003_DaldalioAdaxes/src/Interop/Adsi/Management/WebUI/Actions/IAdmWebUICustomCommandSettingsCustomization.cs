using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Represents the  customization of settings of the  WebUI.Actions.AdmWebUICustomCommandAction action configuration object that can be customized with WebUI.Base.AdmWebUICustomCommandSettings objects.
    /// </summary>
    [ComVisible(true)]
    [Guid("1870439B-2653-547E-9314-9038198F778E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICustomCommandSettingsCustomization
    {
        bool OverrideDefaults { get; set; }

        IAdmWebUICustomCommandSettings CustomizedValue { get; set; }
    }
}
