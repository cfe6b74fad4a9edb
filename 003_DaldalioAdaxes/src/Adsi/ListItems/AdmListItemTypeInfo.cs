/*
 * A read-only record of a count, a list item type and an untyped subtype object. It can only be
 * created inside this assembly, and its getters return the constructor arguments unchanged.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.ListItems;

namespace Daldalio.Adaxes.Adsi.ListItems
{
    [Serializable]
    public class AdmListItemTypeInfo : IAdmListItemTypeInfo
    {
        internal AdmListItemTypeInfo(int count, ADM_LISTITEMTYPE_ENUM itemType, object subType)
        {
            this.count = count;
            this.itemType = itemType;
            this.subType = subType;
        }

        public int Count
        {
            get 
            {
                return count;
            }
        }

        public ADM_LISTITEMTYPE_ENUM ItemType
        {
            get
            {
                return itemType;
            }
        }

        public object SubType
        {
            get
            {
                return subType;
            }
        }

        private int count;
        private ADM_LISTITEMTYPE_ENUM itemType;
        private object subType;
    }
}
