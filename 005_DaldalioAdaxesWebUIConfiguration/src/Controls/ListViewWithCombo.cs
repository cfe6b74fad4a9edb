/*
 * Hosts a drop-down combo box inside chosen list view cells and keeps each combo lined up with its
 * cell. ListViewWithCombo turns on owner drawing, and every time a cell is painted it moves that
 * row's combo onto the cell. The checkbox state of a row decides whether its combos are enabled,
 * and one list view notification hides all combos in the row instead of being handled normally.
 * ListViewSubItemWithCombo owns its combo and copies the chosen ComboBoxItem into its own text and
 * tag. ListViewComboBox sends one mouse message on to the parent list view, after turning its
 * coordinates into the parent's coordinates.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
    internal class ListViewWithCombo : ListViewBase
    {
        public ListViewWithCombo()
        {
            Initialize();
        }

        protected void listViewWithCombo_OnDrawColumnHeader(
            object sender, 
            DrawListViewColumnHeaderEventArgs e)
        {
            // Headers need no custom painting, but with OwnerDraw on the system draws them only
            // when DrawDefault is set.
            e.DrawDefault = true;
        }

        /// <summary>
        /// Owner drawing is used to track cell positions: each paint moves the combo onto the
        /// sub-item's current bounds, so it follows scrolling and column changes. The system still
        /// draws the cell text underneath.
        /// </summary>
        protected void listViewWithCombo_OnDrawSubItem(
            object sender, 
            DrawListViewSubItemEventArgs e)
        {
            var subItemCombo = e.SubItem as ListViewSubItemWithCombo;

            if (subItemCombo != null)
            {
                if (subItemCombo.ComboBox.Location != e.Bounds.Location)
                {
                    subItemCombo.ComboBox.Location = e.Bounds.Location;
                }

                // Only a change in width triggers a resize. A change in height alone leaves the
                // combo at its old size.
                if (subItemCombo.ComboBox.Size.Width != e.Bounds.Size.Width)
                {
                    subItemCombo.ComboBox.Size = e.Bounds.Size;
                }
            }

            e.DrawDefault = true;
        }

        /// <summary>
        /// A row's combos are enabled only while its checkbox is ticked. This matches the Enabled
        /// value set in ListViewSubItemWithCombo's constructor.
        /// </summary>
        private void listViewWithCombo_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            ListViewSubItemWithCombo subItem;

            foreach (ListViewItem.ListViewSubItem item in e.Item.SubItems)
            {
                subItem = item as ListViewSubItemWithCombo;

                if (subItem != null)
                {
                    subItem.ComboBox.Enabled = e.Item.Checked;
                }
            }
        }

        private void Initialize()
        {
            this.DoubleBuffered = true;

            OwnerDraw = true;

            this.DrawSubItem += new DrawListViewSubItemEventHandler(listViewWithCombo_OnDrawSubItem);
            this.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(listViewWithCombo_OnDrawColumnHeader);
            this.ItemChecked += new ItemCheckedEventHandler(listViewWithCombo_ItemChecked);

            // The temporary combo uses the list's font so its Height matches what the real combos
            // will need. The image list's 1-pixel-wide images are that tall, which makes every row
            // tall enough to hold a combo. The combo is disposed when the using block ends.
            using (var combo = new ComboBox())
            {
                combo.Font = Font;

                SmallImageList = new ImageList();
                SmallImageList.ImageSize = new Size(1, combo.Height);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The lParam is read first as an NMHDR to check the code. Only for the matching code
            // is it read again as the larger NMLISTVIEW, whose iItem picks the row.
            if (m.Msg == 0x204E)
            {
                var nmHdr = (UnsafeNativeMethods.NMHDR)m.GetLParam(typeof(UnsafeNativeMethods.NMHDR));

                if (nmHdr.code == 0xFFFFFF99u)
                {
                    var nmListView = (UnsafeNativeMethods.NMLISTVIEW)m.GetLParam(typeof(UnsafeNativeMethods.NMLISTVIEW));

                    ListViewSubItemWithCombo subItem;

                    foreach (ListViewItem.ListViewSubItem item in Items[nmListView.iItem].SubItems)
                    {
                        subItem = item as ListViewSubItemWithCombo;

                        if (subItem != null)
                        {
                            subItem.ComboBox.Visible = false;
                        }
                    }

                    // Returning here skips base.WndProc, so the list view never handles this
                    // notification itself. The only effect is that the row's combos are hidden.
                    return;
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Holds a ListViewComboBox whose parent is the owning item's ListView. If the owner has no
        /// ListView yet, the combo is created but not added to any control collection.
        /// </summary>
        public class ListViewSubItemWithCombo : ListViewItem.ListViewSubItem, IDisposable
        {
            private ListViewComboBox comboBox;
            bool disposed;

            public ListViewSubItemWithCombo(ListViewItem owner, IList<ComboBoxItem> comboboxItems)
            {
                comboBox = new ListViewComboBox(owner.ListView);
                comboBox.DropDownStyle = ComboBoxStyle.DropDownList;

                foreach (ComboBoxItem item in comboboxItems)
                {
                    comboBox.Items.Add(item);
                }

                comboBox.Enabled = owner.Checked;
                comboBox.SelectedValueChanged += comboBox_SelectedValueChanged;

                if (owner.ListView != null)
                {
                    owner.ListView.Controls.Add(comboBox);
                }
            }

            /// <summary>
            /// Declared with new rather than override, so this setter runs only when called through
            /// a ListViewSubItemWithCombo reference. A call through a plain ListViewSubItem changes
            /// only the base text.
            /// </summary>
            public new string Text
            {
                get
                {
                    return base.Text;
                }
                set
                {
                    base.Text = value;
                    comboBox.Text = value;
                }
            }

            public ComboBox ComboBox
            {
                get
                {
                    return comboBox;
                }
            }

            /// <summary>
            /// Writes base.Text rather than this.Text, so the combo is not set again from inside
            /// its own change event. A selected object that is not a ComboBoxItem leaves the text
            /// and Tag unchanged.
            /// </summary>
            private void comboBox_SelectedValueChanged(object sender, EventArgs e)
            {
                var comboBoxItem = comboBox.SelectedItem as ComboBoxItem;

                if (comboBoxItem != null)
                {
                    base.Text = comboBoxItem.DisplayName;
                    this.Tag = comboBoxItem.Tag;
                }
            }

            /// <summary>
            /// The disposed flag makes repeated calls do nothing. When disposing is false, only the
            /// flag is set. After disposal the ComboBox property returns null.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (!disposed)
                {
                    if (disposing)
                    {
                        comboBox.Dispose();
                        comboBox = null;
                    }

                    disposed = true;
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        public class ListViewComboBox : ComboBox
        {
            private Control parent;

            public ListViewComboBox(Control parent)
            {
                this.parent = parent;
            }

            /// <summary>
            /// Splits lParam into low and high 16-bit words, which are x and y in the combo's own
            /// coordinates. It maps the point to the screen and then to the parent, packs it again,
            /// sends it to the parent and swallows the original. Example: combo at parent (100,40),
            /// click at (5,3) gives (105,43) and lParam 105 | (43 &lt;&lt; 16).
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                switch (m.Msg)
                {
                    case 0x0204:

                        if (parent != null)
                        {
                            var lParamVal = (int)m.LParam;
                            int lParamLoWord = lParamVal & 0xFFFF;
                            int lParamHiWord = (lParamVal >> 16) & 0xFFFF;

                            var pntClTwo = parent.PointToClient(PointToScreen(new Point(lParamLoWord, lParamHiWord)));
                            UnsafeNativeMethods.SendMessage(parent.Handle, m.Msg, m.WParam, (IntPtr)(pntClTwo.X | (pntClTwo.Y << 16)));

                            return;
                        }

                        // Without a parent the message falls through to normal combo handling.
                        break;
                    default:
                        break;
                }

                base.WndProc(ref m);
            }
        }
    }
}
