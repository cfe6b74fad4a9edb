/*
 * A settable pair of an object class name and a directory type for directory-object list items.
 */
using Daldalio.Adaxes.Directory;
using System;

namespace Daldalio.Adaxes.Adsi.ListItems
{
    [Serializable]
    public class ListItemADObjectSubTypeInfo
    {
        public ListItemADObjectSubTypeInfo() { }

        public string ObjectClass { get; set; }

        public DirectoryTypes DirectoryType { get; set; }
    }
}
