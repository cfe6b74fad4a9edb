/*
 * Pairs an object type string with four view objects, one per form, exposed over a dual COM
 * interface.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    [ComVisible(true)]
    [Guid("92C4D290-362B-58CB-A212-F5E9BA32F84A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIObjectTypeConfiguration
    {
        string ObjectType { get; set; }

        /// <summary>
        /// Get-only, like the other views: callers change the returned object rather than replacing
        /// it.
        /// </summary>
        IAdmWebUIDirectoryObjectView DetailsView { get; }

        IAdmWebUIDirectoryObjectView CreateView { get; }

        IAdmWebUIDirectoryObjectView ModifyView { get; }

        IAdmWebUIDirectoryObjectView RenameView { get; }
    }
}
