using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Represents the customization of the settings of the WebUI.Actions.AdmWebUICustomMessageAction action configuration object that can be customized with  objects.
    /// </summary>
    [ComVisible(true)]
    [Guid("D2C8AE06-7E07-5AD1-8407-80CB08D7E873")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICustomMessageCustomization
    {
        bool OverrideDefaults { get; set; }

        IAdmWebUICustomMessage CustomizedValue { get; set; }
    }
}
