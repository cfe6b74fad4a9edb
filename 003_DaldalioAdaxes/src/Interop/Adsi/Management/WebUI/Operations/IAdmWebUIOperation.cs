/*
 * Declares the base dual COM interface that each operation interface here extends, directly or
 * through IAdmWebUIOperation2. It carries an enabled flag, two arrays of visibility rules,
 * placement numbers and a read-only type tag.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Web interface operation.
    /// </summary>
    [ComVisible(true)]
    [Guid("44EF155E-B380-5661-B2E9-21CECC62253F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIOperation
    {
        bool Enabled { get; set; }

        /// <summary>
        /// Array whose elements each pair an object type name with a display mode.
        /// </summary>
        IAdmWebUIOperationVisibilityObjectTypeCustomization[] ObjectTypeVisibilityCustomizations { get; set; }

        /// <summary>
        /// Array whose elements each pair a grid view component with a display mode.
        /// </summary>
        IAdmWebUIOperationVisibilityGridViewCustomization[] GridViewVisibilityCustomizations { get; set; }

        int GroupIndex { get; set; }

        int OrderPriority { get; set; }

        /// <summary>
        /// Read-only, so the implementing object fixes the operation's type; callers cannot set it.
        /// </summary>
        ADM_WEBUI_OPERATION_TYPE_ENUM OperationType { get; }
    }
}
