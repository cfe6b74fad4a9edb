using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to manage O365 related attributes and properties of the specified user.
    /// </summary>
    [ComVisible(true)]
    [Guid("80EBE4B7-3003-506F-A865-02216E6CF177")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIModifyO365PropertiesAction : IAdmWebUIAction
    {
        IAdmWebUIO365PropertiesSettingsCustomization ParametersCustomization { get; }

        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
