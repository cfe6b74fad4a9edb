/*
 * Holds the browse dialog switches, a top-level node, and switches for showing directory paths in
 * the object view, in mouseover hints and in autocomplete items. The top-level node is offered
 * both as an object reference and as a serialized string.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface browsing navigation settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("3E38FDE6-0EA6-5406-B30D-4FE7C7740905")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIBrowsingNavigationSettings
    {
        bool BrowseDialogEnabled { get; set; }

        bool BrowseDialogInADSearchEnabled { get; set; }

        bool BrowseDialogInSelectObjectEnabled { get; set; }

        bool BrowseDialogInMainMenuEnabled { get; set; }

        bool BrowseDialogInMainMenuDisplayADNodeEnabled { get; set; }

        bool BrowseDialogInMainMenuDisplayBUNodeEnabled { get; set; }

        IAdmObjectReference TopLevelNode { get; set; }

        bool ADPathsEnabled { get; set; }

        bool ADPathsInObjectViewEnabled { get; set; }

        bool ADPathsInMouseoverHintEnabled { get; set; }

        bool ADPathsInAutocompleteItemsEnabled { get; set; }

        /// <summary>
        /// There are two setters for the top-level node, one for each form, and the interface says
        /// nothing about which one wins if both are set.
        /// </summary>
        string TopLevelNodeSerialized { get; set; }
    }
}
