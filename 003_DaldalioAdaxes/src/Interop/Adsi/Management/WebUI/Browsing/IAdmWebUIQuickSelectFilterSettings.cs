/*
 * Holds quick-select and filter items keyed by ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, with matching
 * get, set and reset calls for each of the two groups.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing
{
    /// <summary>
    /// Provides access to quick select and filter behavior settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("86E2B874-D5E2-5996-A199-19A03A57BA3F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIQuickSelectFilterSettings
    {
        IAdmWebUIQuickSelectFilterItem GetSelectItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM itemIdArg);

        /// <summary>
        /// Set takes the whole item and reads its key from ItemId, so no separate id argument is
        /// passed.
        /// </summary>
        void SetSelectItem(IAdmWebUIQuickSelectFilterItem itemArg);

        void ResetSelectItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM itemIdArg);

        IAdmWebUIQuickSelectFilterItem GetFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM itemIdArg);

        void SetFilterItem(IAdmWebUIQuickSelectFilterItem itemArg);

        void ResetFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM itemIdArg);
    }
}
