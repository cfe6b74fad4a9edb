/*
 * Fills a WinForms ListView with checkable object-class entries and reads back which ones are
 * checked. The constructor loads the configuration's schema and icons and adds the union of
 * offered and selected classes unchecked. CheckItems then re-adds the selected ones, which finds
 * the existing items and checks them. Each item stores the class name in Tag, which FindItem uses
 * to avoid duplicates and GetChecked returns; the visible text is the possibly shortened display
 * name, and the list is kept sorted by that text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using System.Collections;
using LV = System.Windows.Forms.ListView;
using System.Linq;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.Base
{
    class ObjectTypesListViewAdapter
    {
        static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
        readonly LV list;
        /// <summary>
        /// Schema of the configuration, used to turn class names into display names.
        /// </summary>
        IAdmServiceSchema serviceSchema;

        public ObjectTypesListViewAdapter(string configurationType, LV listArg, IList<string> objectTypes, IList<string> selectedObjectTypes)
        {
            if (configurationType == null) throw new ArgumentNullException("configurationType");
            if (listArg == null) throw new ArgumentNullException("listArg");
            var cm = WebInterfaceConfigurationManager.Instance;
            var config = cm.GetConfiguration(configurationType);
            // The empty callback discards any error reported while loading the schema.
            serviceSchema = cm.GetServiceSchema(configurationType, e => { });

            this.list = listArg;
            this.list.Items.Clear();
            this.list.ListViewItemSorter = GetItemSorter();
            this.list.Sorting = SortOrder.Ascending;
            if (config != null)
            {
                // Copies the configuration's class icons into the list's image list so items can
                // find them by class name.
                config.ObjectTypeImageList.CopyTo(this.list.SmallImageList);
            }

            AddItems(objectTypes.Union(selectedObjectTypes, cmp).ToList());
            CheckItems(selectedObjectTypes);
        }

        static IComparer GetItemSorter()
        {
            IComparer sorter = new ListViewItemComparer();
            return sorter;
        }

        /// <summary>
        /// Orders items by text case-insensitively; non-items sort before items.
        /// </summary>
        class ListViewItemComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                if (x == null && y == null)
                {
                    return 0;
                }
                var item1 = x as ListViewItem;
                var item2 = y as ListViewItem;
                if (item1 == null && item2 == null)
                {
                    return 0;
                }
                if (item1 == null)
                {
                    return -1;
                }
                if (item2 == null)
                {
                    return 1;
                }
                string tx = item1.Text;
                string ty = item2.Text;
                return cmp.Compare(tx, ty);
            }
        }

        /// <summary>
        /// Null or empty input throws. A class already present only gets its check state updated,
        /// so repeated calls never create duplicates. Display names longer than 14 characters are
        /// cut to 14 plus an ellipsis: 'Organizational Unit' (19) becomes 'Organizational…'. When
        /// the image list has no icon keyed by the class name, the 'unknown' icon is used.
        /// </summary>
        internal ListViewItem AddItem(string objectType, bool check)
        {
            if (string.IsNullOrEmpty(objectType))
            {
                throw new ArgumentOutOfRangeException("objectType");
            }

            ListViewItem existingItem = FindItem(objectType);
            if (existingItem != null)
            {
                existingItem.Checked = check;
                return existingItem;
            }
            string objectTypeDisplayName = WebInterfaceSchemaHelper.GetObjectTypeDisplayName(objectType, serviceSchema) ?? "";

            const int threshold = 14;
            if (objectTypeDisplayName.Length > threshold)
            {
                objectTypeDisplayName = objectTypeDisplayName.PadRight(threshold).Substring(0, threshold) + "…";
            }
            var item = new ListViewItem(objectTypeDisplayName, objectType);
            item.Tag = objectType;
            item.Checked = check;
            if (list.SmallImageList != null && !list.SmallImageList.Images.ContainsKey(objectType))
            {
                item.ImageKey = "unknown";
            }
            var added = list.Items.Add(item);
            list.Sort(); //get sorted automatically
            return added;
        }

        /// <summary>
        /// Entries differing only in case are dropped first; the returned array follows input
        /// order, not the list's sorted order.
        /// </summary>
        internal ListViewItem[] AddItems(bool check, IList<string> objectTypes)
        {
            var objects = objectTypes.Distinct(cmp).ToList();
            var items = new List<ListViewItem>(objects.Count);
            foreach (string dn in objects)
            {
                items.Add(AddItem(dn, check));
            }
            return items.ToArray();
        }

        internal ListViewItem[] AddItems(IList<string> objectTypes)
        {
            return AddItems(false, objectTypes);
        }

        /// <summary>
        /// Matches on Tag case-insensitively; items whose Tag is not a string are skipped.
        /// </summary>
        ListViewItem FindItem(string objectType)
        {
            var existingItem = list.Items
                .Cast<ListViewItem>()
                .Select(item =>  new { item, tagObjectType = item.Tag as string })
                .Where(a => a.tagObjectType != null)
                .Where(a => cmp.Equals(a.item.Tag, objectType))
                .Select(a => a.item)
                .FirstOrDefault();
            return existingItem;
        }

        /// <summary>
        /// Adds any selected class that is missing and checks each one; other items keep their
        /// current state.
        /// </summary>
        internal void CheckItems(IList<string> selectedObjectTypes)
        {
            if (selectedObjectTypes == null) return;

            foreach (string objectType in selectedObjectTypes)
            {
                AddItem(objectType, true);
            }
        }

        /// <summary>
        /// Returns the Tag class names of checked items in the list's current sorted order.
        /// </summary>
        internal string[] GetChecked()
        {
            var list = new List<string>(this.list.Items.Count);
            foreach (ListViewItem item in this.list.Items)
            {
                if (item.Checked)
                {
                    string s = item.Tag as string;
                    if (s != null) list.Add(s);
                }
            }
            return list.ToArray();
        }
    }
}
