/*
 * Collection of object type configurations with enumeration, add, clear, count, indexed get and a
 * factory.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Web interface object type configurations collection.
    /// </summary>
    [ComVisible(true)]
    [Guid("9FDCB3F4-6D42-5E11-9740-7DDF39EDA286")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIObjectTypeConfigurationsCollection
    {
        /// <summary>
        /// A public GetEnumerator lets C# foreach walk the items by pattern even though IEnumerable
        /// is not implemented.
        /// </summary>
        System.Collections.IEnumerator GetEnumerator();

        void Add(IAdmWebUIObjectTypeConfiguration item);

        void Clear();

        int Count { get; }

        IAdmWebUIObjectTypeConfiguration Create();

        IAdmWebUIObjectTypeConfiguration GetItem(int index);
    }
}
