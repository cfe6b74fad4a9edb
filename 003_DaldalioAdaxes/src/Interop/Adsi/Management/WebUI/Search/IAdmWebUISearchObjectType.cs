/*
 * Declares a dual COM interface for one entry in the list of searchable object types. It holds
 * visibility, a display name, the directory object types the entry maps to, and whether the entry
 * is searched by default.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search
{
    /// <summary>
    /// Web interface search object type.
    /// </summary>
    [ComVisible(true)]
    [Guid("F2F8ADD3-303B-5248-A755-DF22C548A957")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISearchObjectType
    {
        bool Visible { get; set; }

        string DisplayName { get; set; }

        /// <summary>
        /// An array, so one entry can stand for several directory object types at once.
        /// </summary>
        string[] DirectoryObjectTypes { get; set; }

        bool SearchByDefault { get; set; }
    }
}
