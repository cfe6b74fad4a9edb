/*
 * Gives indexed access to chart items, plus Clear. The interface declares no Add or Create, so
 * items cannot be added through it.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    /// Web interface home page chart items collection.
    /// </summary>
    [ComVisible(true)]
    [Guid("2B38B4B1-868D-507C-A032-2A9211054A44")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIHomePageChartItemsCollection
    {
        int Count { get; }

        void Clear();

        /// <summary>
        /// Use it together with Count to loop over the items by index.
        /// </summary>
        IAdmWebUIHomePageChartItem GetItem(int index);
    }
}
