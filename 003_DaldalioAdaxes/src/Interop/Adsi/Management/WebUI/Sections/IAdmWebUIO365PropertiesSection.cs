/*
 * Declares the dual COM interface for a section showing Microsoft 365 properties. It adds an
 * editable flag and a settings object from the O365 namespace.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Web interface o 365 properties section.
    /// </summary>
    [ComVisible(true)]
    [Guid("E53D1D43-D587-54CE-92C4-A7D07ECCB953")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIO365PropertiesSection : IAdmWebUIDirectoryObjectViewSection
    {
        bool IsEditable { get; set; }

        /// <summary>
        /// Named Parameters like the Exchange properties section, but typed for Microsoft 365
        /// settings.
        /// </summary>
        IAdmWebUIO365PropertiesSettings Parameters { get; set; }
    }
}
