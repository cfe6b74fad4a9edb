/*
 * Holds home page content items, with access by index, non-generic enumeration, Add, Remove by
 * index, Clear, and a factory that takes a content kind.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    /// Represents a collection of home page content items.
    /// </summary>
    [ComVisible(true)]
    [Guid("0CD25783-76DC-5301-A19E-12609B4129C3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIHomePageContentItemsCollection
    {
        /// <summary>
        /// Returns the non-generic IEnumerator, so elements come out as object and need a cast to
        /// IAdmWebUIHomePageContentItem.
        /// </summary>
        System.Collections.IEnumerator GetEnumerator();

        int Count { get; }

        void Add(IAdmWebUIHomePageContentItem itemArg);

        void Clear();

        IAdmWebUIHomePageContentItem GetItem(int indexArg);

        void Remove(int indexArg);

        /// <summary>
        /// This is the only member that takes a content kind, and ContentType on the item is
        /// read-only, so an item's kind is fixed when it is made.
        /// </summary>
        IAdmWebUIHomePageContentItem Create(ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM typeArg);
    }
}
