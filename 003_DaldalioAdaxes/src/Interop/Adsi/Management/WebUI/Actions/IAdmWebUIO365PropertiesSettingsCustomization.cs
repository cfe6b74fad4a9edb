using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Represents the  customization of settings of the  WebUI.Actions.AdmWebUIModifyO365PropertiesAction action configuration object that can be customized with WebUI.Base.AdmWebUIO365PropertiesSettings objects.
    /// </summary>
    [ComVisible(true)]
    [Guid("FC7CF8B7-4EFA-5FD2-8061-F6AECC469A0D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIO365PropertiesSettingsCustomization
    {
        bool OverrideDefaults { get; set; }

        IAdmWebUIO365PropertiesSettings CustomizedValue { get; set; }
    }
}
