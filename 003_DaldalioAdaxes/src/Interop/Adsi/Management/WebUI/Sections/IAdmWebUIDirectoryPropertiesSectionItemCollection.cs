/*
 * Declares a dual COM collection of directory properties section items. Unlike the section
 * collection it has no enumerator and no Remove, so callers reach items by position through Count
 * and GetItem.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// A typed collection of section items.
    /// </summary>
    [ComVisible(true)]
    [Guid("0B0011B2-C54B-58B7-AD5A-4BF4021A0BC3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryPropertiesSectionItemCollection
    {
        void Add(IAdmWebUIDirectoryPropertiesSectionItem item);

        void Clear();

        int Count { get; }

        /// <summary>
        /// Takes no type argument, unlike the section collection's Create.
        /// </summary>
        IAdmWebUIDirectoryPropertiesSectionItem Create();

        IAdmWebUIDirectoryPropertiesSectionItem GetItem(int index);
    }
}
