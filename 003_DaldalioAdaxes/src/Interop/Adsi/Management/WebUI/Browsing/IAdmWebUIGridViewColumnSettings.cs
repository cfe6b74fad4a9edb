/*
 * Names a column and lists per-grid-view default visibility customizations, each carrying a grid
 * component and a priority.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing
{
    /// <summary>
    /// Contains settings for a browsing view column.
    /// </summary>
    [ComVisible(true)]
    [Guid("072C2416-E71E-53D0-9B1A-D21D907A17E6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIGridViewColumnSettings
    {
        string ColumnName { get; set; }

        /// <summary>
        /// Set as a whole array; the interface offers no per-entry add.
        /// </summary>
        IAdmWebUIGridViewColumnVisibilityCustomization[] DefaultVisibilityCustomizations { get; set; }
    }
}
