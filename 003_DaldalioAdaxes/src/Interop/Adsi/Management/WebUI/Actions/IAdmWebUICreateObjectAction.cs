using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to create a new object of a particular type.
    /// </summary>
    [ComVisible(true)]
    [Guid("4A3793A0-77DD-5C84-9386-5147D0714CC9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICreateObjectAction : IAdmWebUIAction
    {
        string ObjectType { get; set; }

        bool IsDisplayNewObject { get; set; }

        IAdmWebUIFormCustomization FormCustomization { get; }

        IAdmWebUITargetContainerSelection TargetContainerSelection { get; }
    }
}
