/*
 * Declares the second version of the child objects section. It adds a column customization and a
 * ping method; IAdmWebUIDirectoryPropertiesSectionItemDNParams exposes the same column
 * customization type.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Extends <see cref="IAdmWebUIChildObjectsSection"/> with further members.
    /// </summary>
    [ComVisible(true)]
    [Guid("9921C172-90B2-5419-B6C3-92644775B079")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIChildObjectsSection2 : IAdmWebUIChildObjectsSection
    {
        IAdmWebUIColumnSettingsCustomization ColumnsCustomization { get; set; }

        /// <summary>
        /// Takes no arguments; a successful call is possible only through a pointer obtained by
        /// QueryInterface for this interface.
        /// </summary>
        void PingIAdmWebUIChildObjectsSection2();
    }
}
