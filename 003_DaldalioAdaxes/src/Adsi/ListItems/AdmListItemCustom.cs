/*
 * A custom list item that carries an integer icon, set by the constructor and changeable later. It
 * reports ADM_LISTITEMTYPE_CUSTOM, and AdmListItemBase.Clone reads Icon to copy it.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.ListItems;

namespace Daldalio.Adaxes.Adsi.ListItems
{
    [Guid("B3955D6F-C40D-4E72-BE53-BCDC2BC7AFD4"), ComVisible(true)]
    [Serializable]
    public class AdmListItemCustom : AdmListItemBase, IAdmListItemCustom
    {        
        public AdmListItemCustom(int icon)
        {
            this.icon = icon;
        }

        public int Icon
        {
            get 
            {
                return icon;
            }

            set
            {
                icon = value;
            }
        }

        public override ADM_LISTITEMTYPE_ENUM Type
        {
            get
            {
                return ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_CUSTOM;
            }
        }

        private int icon;
    }
}
