/*
 * Declares the base dual COM interface that each section interface here derives from. It holds a
 * read-only identifier and section type, plus an editable title, description and default-hidden
 * flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Base type for every section.
    /// </summary>
    [ComVisible(true)]
    [Guid("C809D181-1D27-5CFA-8B3F-C98393796AD1")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryObjectViewSection
    {
        /// <summary>
        /// Read-only, so the implementation sets the identifier; callers cannot assign it.
        /// </summary>
        string Id { get; }

        string Title { get; set; }

        string Description { get; set; }

        bool HiddenByDefault { get; set; }

        ADM_WEBUI_SECTION_TYPE_ENUM SectionType { get; }
    }
}
