/*
 * Pairs an override flag with a directory object view that has only a getter, unlike the column
 * customization, where the value is settable too.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Specifies settings used to update the  object's properties.
    /// </summary>
    [ComVisible(true)]
    [Guid("BE932F8E-D27D-5F9D-B1FB-8E6467213B7B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIViewCustomization
    {
        bool OverrideDefaults { get; set; }

        IAdmWebUIDirectoryObjectView CustomizedView { get; }
    }
}
