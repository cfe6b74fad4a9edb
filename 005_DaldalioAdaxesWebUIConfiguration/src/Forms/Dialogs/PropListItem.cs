/*
 * Holds one property entry for a list, with name, display name, read-only flag and order number,
 * where only OrderNo raises PropertyChanged, and only when its value actually differs.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs
{
    /// <summary>
    /// List entity.
    /// Use with <see cref="SortableList{TItem}"/>.
    /// </summary>
    internal class PropListItem : INotifyPropertyChanged
    {
        public string PropertyName { get; set; }

        public string DisplayName { get; set; }

        public bool IsReadonly { get; set; }

        private int orderNo;
        public int OrderNo
        {
            get { return orderNo; }
            set { SetProperty(ref orderNo, value, "OrderNo"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void SetProperty<T>(ref T field, T value, string name)
        {
            // Equal values return early, so setting OrderNo from 3 to 3 fires no event.
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            // The handler is copied to a local so the null check and the call see the same
            // delegate.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null) return;
            handler(this, new PropertyChangedEventArgs(name));
        }

        public override string ToString()
        {
            // For example, "mail 2 E-mail", with null names giving empty text.
            return PropertyName + " " + OrderNo + " " + DisplayName;
        }
    }
}
