/*
 * Declares the dual COM interface for the child objects section, a kind of
 * IAdmWebUIDirectoryObjectViewSection. It adds filter settings for the listed child objects.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Web interface child objects section.
    /// </summary>
    [ComVisible(true)]
    [Guid("F4BE6EF7-6C1A-5F4D-88BA-245EAD6F5C85")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIChildObjectsSection : IAdmWebUIDirectoryObjectViewSection
    {
        IAdmWebUIChildObjectsFilterSettings FilterSettings { get; set; }
    }
}
