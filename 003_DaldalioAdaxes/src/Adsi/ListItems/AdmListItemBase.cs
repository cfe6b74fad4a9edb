/*
 * The abstract base of list items, holding an ID and an optional style, while each subclass
 * reports its kind through Type. The static Clone builds a concrete copy of any IAdmListItem by
 * switching on its Type. It passes subtype data, the log record or the icon, to the matching
 * constructor, then copies the ID and builds a new style from the prototype's colors and font
 * style. Types not listed in the switch throw NotSupportedException.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.ListItems;

namespace Daldalio.Adaxes.Adsi.ListItems
{
    [Guid("FBBAE154-58CB-4F20-91AF-E8F6E02595C8"), ComVisible(true)]
    [Serializable]
    public abstract class AdmListItemBase : IAdmListItem
    {
        private int id;
        /// <summary>
        /// Null means the item has no style; only code in this assembly can assign one.
        /// </summary>
        private IAdmListItemStyle style = null;

        public abstract ADM_LISTITEMTYPE_ENUM Type { get; }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public IAdmListItemStyle Style
        {
            get { return style; }
            internal set { style = value; }
        }

        public static AdmListItemBase Clone(IAdmListItem prototype)
        {
            if (prototype == null) 
            {
                throw new ArgumentNullException("prototype");
            }

            AdmListItemBase destObject;

            switch (prototype.Type)
            {
                case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT:
                    {
                        destObject = new AdmListItemADObject();
                    }
                    break;

                case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_APPROVALREQUEST:
                    {
                        destObject = new AdmListItemApprovalRequest();
                    }
                    break;

                case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_LOGRECORD:
                    {
                        // The cast relies on Type matching the implemented interface; a mismatch
                        // throws InvalidCastException.
                        IAdmListItemLogRecord src = (IAdmListItemLogRecord)prototype;
                        // The log record reference is handed on as is, not copied.
                        destObject = new AdmListItemLogRecord(src.LogRecord);
                    }
                    break;

                case ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_CUSTOM:
                    {
                        IAdmListItemCustom src = (IAdmListItemCustom)prototype;
                        destObject = new AdmListItemCustom(src.Icon);
                    }
                    break;

                default:
                    throw new NotSupportedException();
            }

            destObject.ID = prototype.ID;

            if (prototype.Style != null)
            {
                // A new AdmListItemStyle is built so the copy does not share the prototype's style
                // object; a null style stays null.
                destObject.style = new AdmListItemStyle(prototype.Style.TextColor, prototype.Style.BackgroundColor, prototype.Style.FontStyle);
            }

            return destObject;
        }
    }
}
