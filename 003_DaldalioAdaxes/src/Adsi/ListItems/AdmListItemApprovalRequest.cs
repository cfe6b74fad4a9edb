/*
 * A list item for approval requests that adds no data and reports ADM_LISTITEMTYPE_APPROVALREQUEST
 * as its Type, which AdmListItemBase.Clone switches on.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.ListItems;

namespace Daldalio.Adaxes.Adsi.ListItems
{
    [Guid("2BFC1779-5795-44E6-9EF8-A59AF7D67AA1"), ComVisible(true)]
    [Serializable]
    public class AdmListItemApprovalRequest : AdmListItemBase
    {
        public override ADM_LISTITEMTYPE_ENUM Type
        {
            get
            {
                return ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_APPROVALREQUEST;
            }
        }
    }
}
