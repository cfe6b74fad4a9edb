using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to delete the specified object.
    /// </summary>
    [ComVisible(true)]
    [Guid("85961A20-9F32-594F-9379-F1EF36539287")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDeleteObjectAction : IAdmWebUIAction
    {
        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
