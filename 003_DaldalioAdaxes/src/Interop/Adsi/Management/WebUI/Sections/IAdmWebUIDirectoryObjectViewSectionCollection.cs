/*
 * Declares the dual COM collection of sections in a directory object view, addressed by integer
 * position. New sections come from Create, which takes the type of section to build.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Web interface directory object view section collection.
    /// </summary>
    [ComVisible(true)]
    [Guid("D4AC77F4-0157-5A7D-94FF-4F115D29C56F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryObjectViewSectionCollection
    {
        IEnumerator GetEnumerator();

        int Count { get; }

        void Add(IAdmWebUIDirectoryObjectViewSection itemArg);

        void Clear();

        /// <summary>
        /// GetItem and Remove both take an integer position, unlike the custom command collection,
        /// which uses string identifiers.
        /// </summary>
        IAdmWebUIDirectoryObjectViewSection GetItem(int indexArg);

        void Remove(int index);

        /// <summary>
        /// Returns the base section interface, so reaching a specific section's members needs a
        /// cast or QueryInterface.
        /// </summary>
        IAdmWebUIDirectoryObjectViewSection Create(ADM_WEBUI_SECTION_TYPE_ENUM sectionTypeArg);
    }
}
