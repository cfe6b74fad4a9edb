/*
 * Dual COM interface for a view section that lists directory properties as items and says whether
 * they can be edited.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// A section that lists directory properties as items.
    /// </summary>
    [ComVisible(true)]
    [Guid("C823AA3C-4141-5972-B86E-2AF5C389502D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryPropertiesSection : IAdmWebUIDirectoryObjectViewSection
    {
        bool IsEditable { get; set; }

        /// <summary>
        /// There is no setter, so callers change the items through the returned collection.
        /// </summary>
        IAdmWebUIDirectoryPropertiesSectionItemCollection Items { get; }
    }
}
