using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs
{
    /// <summary>
    /// Sorting support for a list.
    /// Usage: <code>private readonly BindingList&lt;PropListItem&gt; _list = 
    /// new SortableList&lt;PropListItem&gt;();</code>
    /// </summary>
    internal class SortableList<TItem> : BindingList<TItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SortableList{TItem}"/> class.
        /// </summary>
        internal SortableList(IList<PropListItem> list)
            : base((IList<TItem>) list)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SortableList{TItem}"/> class.
        /// </summary>
        internal SortableList()
        {
        }

        /// <summary>
        /// Gets a value indicating whether sorting is supported.
        /// </summary>
        protected override bool SupportsSortingCore
        {
            get
            {
                // Without this, BindingList.ApplySort throws NotSupportedException.
                return true;
            }
        }

        /// <summary>
        /// Sorts items.
        /// </summary>
        /// <param name="prop">Sort property.</param>
        /// <param name="direction">Sort direction</param>
        protected override void ApplySortCore(PropertyDescriptor prop,
                                              ListSortDirection direction)
        {
            // Flips the sign of every comparison so the same comparer yields descending order.
            int dirModifier = direction == ListSortDirection.Ascending
                                                 ? 1
                                                 : -1;

            // Sortable only classes that implements IComparable interface.
            if (prop.PropertyType.GetInterface("IComparable") == null)
            {
                // Property types without IComparable leave the order unchanged and raise no error.
                return;
            }

            List<TItem> list = Items.ToList();

            // List.Sort is not stable, so items with equal keys may change relative order.
            list.Sort((a, b) =>
                          {
                              IComparable aProp = (IComparable) prop.GetValue(a);
                              // An item whose value is null compares equal to anything it is
                              // paired with.
                              if (aProp == null)
                              {
                                  return 0;
                              }
                              IComparable bProp = (IComparable) prop.GetValue(b);
                              return aProp.CompareTo(bProp)*dirModifier;
                          });

            // Writing through Items bypasses BindingList's insert and remove overrides, so no
            // ListChanged events are raised during the refill.
            Items.Clear();
            foreach (TItem item in list)
            {
                Items.Add(item);
            }
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
    }
}
