using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines the ability to set a reference to the target container.
    /// </summary>
    [ComVisible(true)]
    [Guid("B5D24945-52F9-52B5-9D59-375CB3190365")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUITargetContainerSelection2 : IAdmWebUITargetContainerSelection
    {
        IAdmWebUIColumnSettingsCustomization ColumnsCustomization { get; set; }

        void PingIAdmWebUITargetContainerSelection2();
    }
}
