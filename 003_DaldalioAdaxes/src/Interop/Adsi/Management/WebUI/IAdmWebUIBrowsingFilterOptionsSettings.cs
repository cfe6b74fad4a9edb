/*
 * Combines an array of object-type settings with a filter string and the switch for that filter.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface browsing filter options settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("07C405E3-F911-5981-8F42-5A60FAA884D6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIBrowsingFilterOptionsSettings
    {
        IAdmWebUIBrowsingObjectTypeSettings[] ObjectTypes { get; set; }

        bool FilterEnabled { get; set; }

        /// <summary>
        /// Filter and FilterEnabled are separate properties, and each is set independently of the
        /// other.
        /// </summary>
        string Filter { get; set; }
    }
}
