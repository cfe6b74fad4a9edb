using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to change the properties of the object which context is being editing currently on the corresponded form.
    /// </summary>
    [ComVisible(true)]
    [Guid("BE556A72-524E-5408-B786-9F5DCAA3461D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIModifyObjectAction : IAdmWebUIAction
    {
        string ObjectType { get; set; }

        IAdmWebUIFormCustomization FormCustomization { get; }

        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
