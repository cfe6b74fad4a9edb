/*
 * Declares a dual COM interface for the editor options of a boolean property: the editor mode and
 * the texts shown for true and false.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    [ComVisible(true)]
    [Guid("18D5F44F-3B4C-5C46-8ADD-2ADA25F83A8D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryPropertiesSectionItemBoolParams
    {
        /// <summary>
        /// Takes one of ADM_WEBUI_BOOL_EDITOR_MODE_ENUM's three modes: dropdown, checkbox or
        /// three-state checkbox.
        /// </summary>
        ADM_WEBUI_BOOL_EDITOR_MODE_ENUM EditorMode { get; set; }

        string CustomTextForTrue { get; set; }

        string CustomTextForFalse { get; set; }
    }
}
