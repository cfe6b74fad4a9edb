using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
    /// <summary>
    /// A list of folders of favorite objects.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmFavoriteObjectContainers : IEnumerable
    {
        int Count { get; }

        void Add(IAdmFavoriteObjectContainer favObjItem);

        void Clear();

        /// <summary>
        /// The index is a position or a name.
        /// </summary>
        IAdmFavoriteObjectContainer GetItem(object indx);

        void Remove(object indx);
    }
}
