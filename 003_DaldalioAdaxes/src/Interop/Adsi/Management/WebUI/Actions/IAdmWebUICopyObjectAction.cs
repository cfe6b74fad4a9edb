using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to copy the specified existing object.
    /// </summary>
    [ComVisible(true)]
    [Guid("04F34B36-4659-5F38-B9A1-CA3B03C98004")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICopyObjectAction : IAdmWebUIAction
    {
        string ObjectType { get; set; }

        bool IsDisplayNewObject { get; set; }

        IAdmWebUIFormCustomization FormCustomization { get; }

        IAdmWebUITargetContainerSelection TargetContainerSelection { get; }

        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
