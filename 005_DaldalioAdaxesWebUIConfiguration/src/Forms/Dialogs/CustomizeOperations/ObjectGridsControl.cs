/*
 * Shows the per-grid overrides of one grid operation as rows with two checkable cells, "don't
 * display" and "display in Other", and writes those cells back into the overrides. SetData makes
 * one row per entry of GridViewOverrides. Each row's Tag holds the override object, and its two
 * sub-item Tags hold booleans. GetDataFromControl reads those Tags back into the same override
 * objects, so cell edits reach the settings only when it is called. The SubItemChecked handler
 * clears the other flag of a row whenever one of them becomes set.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeOperations.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeOperations
{
    /// <summary>
    /// Settings pane listing the grids in which a grid operation is offered, one row per grid
    /// override of the operation. Column 1 holds the "don't display" flag and column 2 the
    /// "display in Other" flag, both kept in sub-item Tags, as in <see cref="ObjectViewsControl"/>.
    /// </summary>
    internal class ObjectGridsControl : BaseOperationTabPane
    {
        private readonly ListViewEx gridListView;

        public ObjectGridsControl()
        {
            this.gridListView = new ListViewEx
            {
                Dock = DockStyle.Fill,
                FullRowSelect = true,
                HeaderStyle = ColumnHeaderStyle.Nonclickable,
                View = View.Details,
                Name = "gridListView",
            };
            // The unnamed first column holds the grid name. The two AddColumn calls make sub-items
            // 1 and 2, and SetData, GetDataFromControl and the handler all depend on that order.
            this.gridListView.Columns.Add(string.Empty, 200);
            this.gridListView.AddColumn(Strings.OperationComboDontDisplay, 120, HorizontalAlignment.Center, true);
            this.gridListView.AddColumn(Strings.OperationComboDisplayInOther, 120, HorizontalAlignment.Center, true);
            this.gridListView.SubItemChecked += this.GridListView_SubItemChecked;
            this.Controls.Add(this.gridListView);
        }

        public override void SetData(WebInterfaceOperationSettings operation)
        {
            this.gridListView.BeginUpdate();
            this.gridListView.Items.Clear();
            foreach (var pair in operation.GridViewOverrides)
            {
                // The Tag keeps the override object itself, so GetDataFromControl writes to the
                // objects held in operation.GridViewOverrides rather than to copies.
                var item = new ListViewItem(pair.Key.ToString()) { Tag = pair.Value };
                // The cell holds the inverse of Enabled: a disabled override shows a set "don't
                // display" cell, and GetDataFromControl inverts it back.
                item.SubItems.Add(new ListViewItem.ListViewSubItem { Tag = !pair.Value.Enabled });
                item.SubItems.Add(new ListViewItem.ListViewSubItem { Tag = pair.Value.DisplayInOther });
                this.gridListView.Items.Add(item);
            }
            this.gridListView.EndUpdate();
        }

        public override void GetDataFromControl(WebInterfaceOperationSettings operation)
        {
            foreach (ListViewItem item in this.gridListView.Items)
            {
                var grid = item.Tag as WebInterfaceGridViewOperationOverrideSettings;
                // Rows whose Tag is not an override object are skipped and left untouched.
                if (grid == null)
                {
                    continue;
                }
                // A null Tag converts to false, which writes Enabled as true.
                grid.Enabled = !Convert.ToBoolean(item.SubItems[1].Tag, CultureInfo.CurrentCulture);
                grid.DisplayInOther = Convert.ToBoolean(item.SubItems[2].Tag, CultureInfo.CurrentCulture);
            }
        }

        private void GridListView_SubItemChecked(object sender, ListViewEx.SubItemCheckedEventArgs e)
        {
            // "Don't display" and "display in Other" are exclusive, so checking one clears the other.
            if (!Convert.ToBoolean(e.SubItem.Tag, CultureInfo.CurrentCulture))
            {
                // Clearing a cell needs no change to the other flag.
                return;
            }
            // The index is 1 or 2. For example, checking index 2 sets sub-item 1's Tag to false,
            // and the loop never touches index 0, the name.
            var checkedIndex = e.Item.SubItems.IndexOf(e.SubItem);
            for (int i = 1; i < 3; i++)
            {
                if (i != checkedIndex)
                {
                    e.Item.SubItems[i].Tag = false;
                }
            }
        }
    }
}
