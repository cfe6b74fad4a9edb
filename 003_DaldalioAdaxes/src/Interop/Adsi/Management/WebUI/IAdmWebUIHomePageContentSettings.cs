/*
 * Exposes the home page content items as one getter-only collection. Callers work on the items
 * through IAdmWebUIHomePageContentItemsCollection, because this interface offers no way to assign
 * a new collection.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface home page content settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("B8FEABB1-F9ED-56C7-9A88-78D61B6C7E77")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIHomePageContentSettings
    {
        IAdmWebUIHomePageContentItemsCollection ContentItems { get; }
    }
}
