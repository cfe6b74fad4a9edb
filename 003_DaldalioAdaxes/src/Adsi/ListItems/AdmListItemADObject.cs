/*
 * A list item for directory objects that adds nothing to AdmListItemBase except reporting
 * ADM_LISTITEMTYPE_ADOBJECT, which AdmListItemBase.Clone switches on.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.ListItems;

namespace Daldalio.Adaxes.Adsi.ListItems
{
    [Guid("F88422E3-43FB-49DD-87E4-AD5593E497D4"), ComVisible(true)]
    [Serializable]
    public class AdmListItemADObject : AdmListItemBase
    {
        public override ADM_LISTITEMTYPE_ENUM Type
        {
            get
            {
                return ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT;
            }
        }
    }
}
