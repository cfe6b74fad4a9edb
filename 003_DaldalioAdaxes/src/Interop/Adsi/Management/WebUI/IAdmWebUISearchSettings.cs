/*
 * Configures quick, advanced and alphabetical search for a type configuration, mostly as arrays of
 * object-type descriptors. Advanced search adds a property name list, and alphabetical search adds
 * alphabets.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Search settings of the Web interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("831203CD-2498-5A9A-9F1A-758529C9EEA4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISearchSettings
    {
        IAdmWebUISearchObjectType[] QuickSearchObjectTypes { get; set; }

        IAdmWebUISearchObjectType[] AdvancedSearchObjectTypes { get; set; }

        /// <summary>
        /// Plain property names as strings, unlike the typed object-type arrays beside it.
        /// </summary>
        string[] AdvancedSearchProperties { get; set; }

        IAdmWebUISearchObjectType[] AlphabeticalSearchObjectTypes { get; set; }

        IAdmWebUISearchAlphabet[] AlphabeticalSearchAlphabets { get; set; }
    }
}
