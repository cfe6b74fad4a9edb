/*
 * Lets the user map each configuration type from a restore source onto a local destination
 * configuration type and website, shown as rows in a bound grid. SetData clones the wizard's map
 * and pre-fills each row's destination from existing local configurations or, failing that, from
 * the source site. It also builds the combo lists for destination types and sites. Picking the
 * "new" entry in the type combo opens a dialog that records a deferred configuration, then
 * rebuilds the type list. ValidateData checks the checked rows before the page can be left, and
 * GetData hands back a copy of the edited map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewDeferredConfig;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration
{
    using System.Globalization;

    internal partial class InterfaceTypesPageContent : UserControl
    {
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
        private static readonly CultureInfo ic = CultureInfo.InvariantCulture;
        private static readonly WebInterfaceConfigurationManager manager = WebInterfaceConfigurationManager.Instance;
        /// <summary>
        /// Sentinel TypeId for the last combo entry. Selecting it opens the new-configuration
        /// dialog instead of being kept as a value.
        /// </summary>
        private const string NewConfigCommnadId = "{{{new config}}}";
        private List<ConfigurationTypeMapItem> map = new List<ConfigurationTypeMapItem>();
        /// <summary>
        /// Maps each existing local configuration type to its site id, but only for configurations
        /// whose site appears in the sites list. Keys compare case-insensitively.
        /// </summary>
        private Dictionary<string, long> validLocalConfigs = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Configuration types that do not exist locally yet, each with the site id chosen for it.
        /// They are filled in SetData and by the new-configuration dialog, and they appear in the
        /// destination type list next to real configurations.
        /// </summary>
        private readonly Dictionary<string, long> deferredConfigs = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// First entry of the destination type list. It lets a row have no destination type.
        /// </summary>
        private ConfigurationTypeItem emptyDstConfig = new ConfigurationTypeItem
                                                           {
                                                               TypeId = String.Empty,
                                                               Designation = String.Empty
                                                           };
        /// <summary>
        /// Last entry of the destination type list. Its TypeId is the sentinel that triggers the
        /// new-configuration dialog.
        /// </summary>
        private ConfigurationTypeItem newDstConfig = new ConfigurationTypeItem
                                                         {
                                                             TypeId = NewConfigCommnadId,
                                                             Designation = Strings.NewMenuText
                                                         };

        private DataGridViewCheckBoxColumn checkColumn;
        private DataGridViewTextBoxColumn srcDesignationColumn;
        private WebsiteInfoItem[] sites;
        /// <summary>
        /// Destination type value the current cell held when editing began. It is restored if the
        /// new-configuration dialog is cancelled, and it is null when there was none or when it was
        /// the sentinel.
        /// </summary>
        private string prevConfigTypeValue = null;

        public InterfaceTypesPageContent()
        {
            InitializeComponent();

            checkColumn = checkedDataGridViewCheckBoxColumn;
            srcDesignationColumn = srcDesignationDataGridViewTextBoxColumn;

            // Sites are read once here. Every later site lookup in this control uses this
            // snapshot.
            sites = AuthSettingIISHelper.GetSiteInfos();
        }

        public IList<ConfigurationTypeMapItem> GetData()
        {
            // Returns a clone so the caller's changes do not reach the rows bound to the grid.
            var result = ConfigurationTypeMapItem.Clone(this.map);             
            return result;
        }

        internal void SetData(IRestoreConfigurationWizard wizard)
        {
            using (WaitCursor waitCursor = new WaitCursor())
            {
                // Works on a clone of the wizard's map, so edits stay local until GetData is
                // called.
                this.map = ConfigurationTypeMapItem.Clone(wizard.Map);
                
                this.validLocalConfigs.Clear();
                foreach (WebInterfaceConfiguration config in manager.Configurations)
                {
                    long siteId = config.GetSiteId();
                    // The lambda is true only when no known site has this id. Negating it keeps
                    // configurations whose site exists.
                    bool allSiteIds = this.sites.All(delegate (WebsiteInfoItem s) { return s.Id != siteId; });
                    if (!allSiteIds)
                    {
                        this.validLocalConfigs[config.ConfigurationType] = siteId;
                    }
                }

                foreach (ConfigurationTypeMapItem item in map)
                {
                    // Each row starts with no destination, then takes one of two defaults.
                    // Example: if source "A" exists locally on site 3, the row gets DstId "A" and
                    // DstSiteId 3. If "A" is not local but its source site 5 is known, "A" becomes
                    // a deferred config on site 5.
                    item.DstId = string.Empty;
                    item.DstSiteId = -1;
                    if (validLocalConfigs.ContainsKey(item.SrcId))
                    {
                        item.DstId = item.SrcId;
                        item.DstSiteId = validLocalConfigs[item.SrcId];
                    }
                    else
                    {
                        if (this.sites.Any(s => s.Id == item.SrcSiteId))
                        {
                            deferredConfigs[item.SrcId] = item.SrcSiteId;
                            item.DstId = item.SrcId;
                            item.DstSiteId = item.SrcSiteId;
                        }
                    }
                }

                List<WebsiteInfoItem> menuSites = new List<WebsiteInfoItem>();
                // Blank entry with Id -1, so a row whose DstSiteId is -1 shows an empty site cell.
                menuSites.Add(new WebsiteInfoItem {Id = -1, Text = String.Empty});
                menuSites.AddRange(this.sites);

                // Built before the rows are bound, so that every DstId set above, deferred ones
                // included, has a matching combo entry.
                ResetDstConfigsBindingSource();

                this.dstSitesBs.DataSource = menuSites;

                // Rows are bound to an array built from map in the same order. Handlers that index
                // map by grid row rely on this.
                this.configMapsBs.DataSource = this.map.ToArray();
                this.dstConfigsBs.ResetBindings(true);

                UpdateWebSiteDesignationColumn();
            }
        }

        public bool ValidateData()
        {
            // Assumes SetData has already bound an array to configMapsBs.
            var mapItems = ((ConfigurationTypeMapItem[])(this.configMapsBs.DataSource)).ToList();

            // An empty map has nothing to restore, so it passes.
            if (mapItems.Count < 1)
            {
                return true;
            }

            int checkedCount = mapItems.Count(i => i.Checked);
            
            if (checkedCount < 1)
            {
                ShowBalloon(grid[0, 0],                            
                    Strings.NoWebInterfaceSelectedCaption,
                    Strings.RestoreWizardSelectInterfaceTypes);
                return false;
            }

            // Each checked row needs a destination type and a destination site that is one of the
            // known sites. The first failing row gets the balloon.
            for (int i = 0; i < mapItems.Count; i++)
            {
                ConfigurationTypeMapItem mapItem = mapItems[i];
                if (mapItem.Checked)
                {
                    if (String.IsNullOrEmpty(mapItem.DstId))
                    {
                        ShowBalloon(grid[dstConfigColumn.DisplayIndex, i],                            
                            Strings.NoWebInterfaceSelectedCaption,
                            String.Format(ic, Strings.RestoreWizardEmptyInterfaceTypeTemplate, mapItem.SrcDesignation));
                        return false;
                    }

                    if (mapItem.DstSiteId <= -1 || !sites.Any(s => s.Id == mapItem.DstSiteId))
                    {
                        ShowBalloon(grid[dstConfigColumn.DisplayIndex, i],                            
                            Strings.NoWebSiteSelectedCaption,
                            String.Format(ic, Strings.RestoreSelectSiteTemplate, mapItem.SrcDesignation));
                        return false;
                    }
                }
            }

            // Pairwise search for two checked rows with the same destination type, compared
            // case-insensitively. Example: rows 0 and 2 checked with DstId "x" and row 1
            // unchecked; then i = 0 breaks at j = 2, and the balloon points at row 2. If no later
            // row matches, dstIdb keeps the last checked DstId or stays empty, and the earlier
            // check makes dstIda non-empty.
            for (int i = 0; i < mapItems.Count - 1; i++)
            {
                if (mapItems[i].Checked)
                {
                    string dstIda = mapItems[i].DstId;
                    string dstIdb = String.Empty;
                    int j;
                    for (j = i + 1; j < mapItems.Count; j++)
                    {
                        if (mapItems[j].Checked)
                        {
                            dstIdb = mapItems[j].DstId;
                            
                            if (cmp.Equals(dstIda, dstIdb))
                            {
                                break;
                            }
                        }
                    }
                    if (cmp.Equals(dstIda, dstIdb))
                    {
                        ShowBalloon(grid[dstConfigColumn.DisplayIndex, j],
                            Strings.InvalidValue,
                            String.Format(CultureInfo.CurrentCulture, 
                                    Strings.RestoreWizardRepeatedInterfaceTypeTemplate, 
                                    GetDestinationDesignation(mapItems[j].DstId), 
                                    mapItems[i].SrcDesignation));
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Looks up the display title for a destination type id in the current combo list. It falls
        /// back to the raw id when no entry matches.
        /// </summary>
        private string GetDestinationDesignation(string id)
        {
            var dstConfigs = (List<ConfigurationTypeItem>)dstConfigsBs.DataSource;
            string name = dstConfigs.Where(item => cmp.Equals(item.TypeId, id))
                .Select(item => item.Designation).FirstOrDefault();
            return name ?? id;
        }

        /// <summary>
        /// Anchors the balloon at the cell's centre, or at its left edge for the destination type
        /// column, and shows it on the grid's parent.
        /// </summary>
        private void ShowBalloon(DataGridViewCell cell, string title, string message)
        {
            Rectangle cellRect = grid.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
            Point point = new Point(cellRect.X + cellRect.Width / 2, cellRect.Y + cellRect.Height / 2);
            if (this.dstConfigColumn.DisplayIndex == cell.ColumnIndex)
            {
                point.X = cellRect.X;
            }
            BalloonHelper.ShowBalloon(grid.Parent, this.components, point, ToolTipIcon.Error, title, message);
        }

        private void GridValidating(object sender, CancelEventArgs e)
        {
            // Cancelling keeps focus in the grid while the data is invalid.
            e.Cancel = !ValidateData();
        }

        /// <summary>
        /// Copy and toggle need at least one selected row.
        /// </summary>
        private void ContextMenuOpening(object sender, CancelEventArgs e)
        {
            DataGridViewSelectedRowCollection rows = this.grid.SelectedRows;
            this.copyToolStripMenuItem.Enabled = rows.Count > 0;
            this.toggleToolStripMenuItem.Enabled = this.copyToolStripMenuItem.Enabled;
        }

        private void CopyToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!this.copyToolStripMenuItem.Enabled)
            {
                return;
            }

            // Copies only the current row's source title, even when several rows are selected.
            var item = (ConfigurationTypeMapItem)this.configMapsBs.Current;
            Clipboard.SetText(item.SrcDesignation);
        }

        private void ToggleToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!this.toggleToolStripMenuItem.Enabled)
            {
                return;
            }

            // Flips the checkbox of every selected row directly on the map item. The bindings are
            // then reset so that the grid shows the new values.
            foreach (DataGridViewRow row in this.grid.SelectedRows)
            {
                ConfigurationTypeMapItem item = this.map[row.Index];
                item.Checked = !item.Checked;
            }

            this.configMapsBs.ResetBindings(true);
            UpdateWebSiteDesignationColumn();
        }

        private void SelectAllToolStripMenuItemClick(object sender, EventArgs e)
        {
            // Layout is suspended so that selecting many rows redraws once.
            this.grid.SuspendLayout();
            foreach (DataGridViewRow row in this.grid.Rows)
            {
                row.Selected = true;
            }
            this.grid.ResumeLayout(true);
        }

        private void GridCurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Commits each change immediately, so a checkbox or combo choice reaches the bound
            // item without leaving the cell.
            this.grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>
        /// Double-clicking a header row does nothing. Double-clicking the checkbox or source-title
        /// column toggles all selected rows.
        /// </summary>
        private void GridCellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            this.grid.CommitEdit(DataGridViewDataErrorContexts.Commit);

            if (checkColumn.DisplayIndex == e.ColumnIndex || srcDesignationColumn.DisplayIndex == e.ColumnIndex)
            {
                ToggleToolStripMenuItemClick(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Opens the combo drop-down on a single click instead of needing a second click to start
        /// editing. Read-only cells and headers are ignored.
        /// </summary>
        private void GridCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }

            DataGridViewCell cell = grid[e.ColumnIndex, e.RowIndex];

            if (cell.ReadOnly)
            {
                return;
            }

            this.grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            if (dstConfigColumn.DisplayIndex == e.ColumnIndex)
            {
                this.grid.BeginEdit(true);
                ComboBox combo = (ComboBox)grid.EditingControl;
                combo.IntegralHeight = true;
                combo.DropDownClosed += ComboOnDropDownClosed;
                combo.DroppedDown = true;
            }
            else if (dstSiteColumn.DisplayIndex == e.ColumnIndex)
            {
                // The site combo is only dropped down when an editing control already exists.
                if (this.grid.EditingControl == null) 
                {
                    return;
                }
                this.grid.BeginEdit(true);
                ComboBox combo = (ComboBox)grid.EditingControl;
                combo.IntegralHeight = true;
                combo.DropDownClosed += ComboOnDropDownClosed;
                combo.DroppedDown = true;
            }
        }

        // NB: resetting of the SelectedItem allows to close the drop down list with a
        // single click. It's the hack to fix some obscure bug in .net; don't delete it
        // unless you check that the drop down list will be properly closed without it 
        // under windows xp.
        private void ComboOnDropDownClosed(object sender, EventArgs eventArgs)
        {
            // The handler removes itself, so it runs once for each drop-down opened in
            // GridCellClick.
            var combo = (ComboBox)sender;
            combo.DropDownClosed -= ComboOnDropDownClosed;
            object selected = combo.SelectedItem;
            combo.SelectedItem = null;
            combo.SelectedItem = selected;
        }

        private void GridDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;
            e.ThrowException = false;
        }

        /// <summary>
        /// Runs whenever a combo editor appears. For the destination type column, it records the
        /// starting value and hooks the selection handler.
        /// </summary>
        private void grid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            var edit = e.Control as ComboBox;
            if (edit == null)
            {
                return;
            }

            DataGridViewCell cell = grid.CurrentCell;
            int columnIndex = cell.ColumnIndex;
            if (dstConfigColumn.DisplayIndex == columnIndex)
            {
                this.prevConfigTypeValue = cell.Value as string;

                // The sentinel is never kept as a value to restore.
                if (NewConfigCommnadId == this.prevConfigTypeValue)
                {
                    this.prevConfigTypeValue = null;
                }
                // The editing control is reused across cells. Removing the handler before adding
                // it keeps exactly one subscription.
                edit.SelectionChangeCommitted -= ConfigsCombo_SelectionChangeCommitted;
                edit.SelectionChangeCommitted += ConfigsCombo_SelectionChangeCommitted;
            }
        }

        /// <summary>
        /// Writes the title of the site with this id into the read-only website column. An unknown
        /// id, such as -1, gives an empty string.
        /// </summary>
        private void SetWebSiteCellText(int rowIndex, long siteId)
        {
            DataGridViewCell cell = grid[webSiteDesignation.DisplayIndex, rowIndex];
            WebsiteInfoItem site = this.sites.FirstOrDefault(s => s.Id == siteId);
            if (site == null)
            {
                cell.Value = string.Empty;
                return;
            }
            cell.Value = site.Text;
        }

        /// <summary>
        /// Handles a committed choice in the destination type combo. An ordinary type sets the
        /// row's site; the sentinel runs the new-configuration dialog.
        /// </summary>
        private void ConfigsCombo_SelectionChangeCommitted(object sender, EventArgs e)
        {
            var combo = sender as DataGridViewComboBoxEditingControl;
            if (combo == null)
            {
                prevConfigTypeValue = null;
                return;
            }

            DataGridViewCell cell = grid.CurrentCell;
            int columnIndex = cell.ColumnIndex;
            if (columnIndex != this.dstConfigColumn.DisplayIndex)
            {
                return;
            }
            int rowIndex = cell.RowIndex;
            string dstConfId = combo.SelectedValue as string;
            ConfigurationTypeMapItem item = map[rowIndex];

            // Site precedence for an ordinary choice: none for blank; the deferred site if it is
            // still in the site list; the local configuration's site; the source site if known;
            // otherwise -1. Example: picking a local type on site 3 sets DstSiteId 3.
            if (combo.SelectedValue as string != NewConfigCommnadId)
            {
                if (string.IsNullOrEmpty(dstConfId))
                {
                    item.DstSiteId = -1;
                }
                else if (deferredConfigs.ContainsKey(dstConfId))
                {
                    var menuSites = (List<WebsiteInfoItem>)dstSitesBs.DataSource;
                    if (menuSites.Any(s => s.Id == deferredConfigs[dstConfId]))
                    {
                        item.DstSiteId = deferredConfigs[dstConfId];
                    }
                }
                else if (validLocalConfigs.ContainsKey(dstConfId))
                {
                    item.DstSiteId = validLocalConfigs[dstConfId];
                }
                else if (sites.Any(s => s.Id == item.SrcSiteId))
                {
                    item.DstSiteId = item.SrcSiteId;
                }
                else
                {
                    item.DstSiteId = -1;
                }

                SetWebSiteCellText(rowIndex, item.DstSiteId);
                this.prevConfigTypeValue = dstConfId;
                return;
            }
            DialogResult result;
            DialogData data;
            // The dialog gets the existing deferred type names.
            using (var dlg = new NewDeferredConfigDialog(this.deferredConfigs.Keys))
            {
                result = dlg.ShowDialog(this.ParentForm);
                if (result != DialogResult.OK)
                {
                    // On cancel, the combo goes back to the previous type, or to the blank first
                    // entry when there was none. Then the pending edit is dropped.
                    if (this.prevConfigTypeValue == null)
                    {
                        combo.SelectedIndex = 0;
                    }
                    else
                    {
                        combo.SelectedValue = this.prevConfigTypeValue;
                    }
                    combo.EditingControlDataGridView.CancelEdit();
                    return;
                }

                data = dlg.GetDialogData();
            }

            // Re-entering an existing deferred type updates its site instead of adding a duplicate
            // key.
            if (this.deferredConfigs.ContainsKey(data.ConfigurationType))
            {
                this.deferredConfigs[data.ConfigurationType] = data.SiteId;
            }
            else
            {
                this.deferredConfigs.Add(data.ConfigurationType, data.SiteId);
            }
           
            using (WaitCursor waitCursor = new WaitCursor())
            {
                // The grid is disabled while the type list is rebuilt under it.
                grid.Enabled = false;
                ResetDstConfigsBindingSource();

                List<ConfigurationTypeItem> dstConfigs = (List<ConfigurationTypeItem>)dstConfigsBs.DataSource;
                // The cell takes the new entry's TypeId as stored in the list. It is cleared if
                // the list has no matching entry.
                ConfigurationTypeItem newCfgType = dstConfigs.FirstOrDefault(i => cmp.Equals(data.ConfigurationType, i.TypeId));
                if (newCfgType == null)
                {
                    cell.Value = string.Empty;
                }
                else
                {
                    cell.Value = newCfgType.TypeId;
                }
                item.DstSiteId = data.SiteId;

                // Every row already mapped to this type moves to the newly chosen site, so rows
                // sharing a deferred type stay consistent.
                foreach (ConfigurationTypeMapItem mapItem in map)
                {
                    if (cmp.Equals(mapItem.DstId, data.ConfigurationType))
                    {
                        mapItem.DstSiteId = data.SiteId;
                    }
                }

                SetWebSiteCellText(rowIndex, item.DstSiteId);
                UpdateWebSiteDesignationColumn();

                grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                grid.Enabled = true;
            }
        }

        /// <summary>
        /// Rebuilds the destination type list: a blank entry, then the configurations with titles,
        /// then the "new" entry.
        /// </summary>
        private void ResetDstConfigsBindingSource()
        {
            List<ConfigurationTypeItem> dstConfigs = GetDstConfigs();
            var dstConfigsIds = dstConfigs.Select(c => c.TypeId).ToList();
            foreach(var cfgType in dstConfigs)
            {
                // Each title is computed against the full id list, which GetConfigurationTitle
                // receives alongside the id.
                cfgType.Designation = WebInterfaceConfiguration.GetConfigurationTitle(cfgType.TypeId, dstConfigsIds);
            }

            var newConfigs = new List<ConfigurationTypeItem>(dstConfigs.Count + 2);
            newConfigs.Add(emptyDstConfig);
            newConfigs.AddRange(dstConfigs);
            newConfigs.Add(newDstConfig);

            dstConfigsBs.SuspendBinding();
            // Clearing DataSource before assigning the new list forces the bound combo column to
            // rebind.
            dstConfigsBs.DataSource = null;
            dstConfigsBs.DataSource = newConfigs;
            dstConfigsBs.ResumeBinding();

            UpdateWebSiteDesignationColumn();
        }

        /// <summary>
        /// Combines local configurations that have a site id of 0 or more with the deferred types,
        /// without duplicates.
        /// </summary>
        private List<ConfigurationTypeItem> GetDstConfigs()
        {
            // The equality ignores case, and the hash uses the invariant upper-case id, so ids
            // differing only in case hash alike and are merged.
            var comparer = new ShallowComparer<ConfigurationTypeItem>(
                (a, b) => cmp.Equals(a.TypeId, b.TypeId),
                c => c.TypeId.ToUpper(CultureInfo.InvariantCulture).GetHashCode());

            // Local entries come first, so a deferred type that already exists locally is dropped
            // by Union.
            List<ConfigurationTypeItem> result = manager.Configurations
                .Where(c => c.GetSiteId() >= 0)
                .Select(c => CreateItem(c.ConfigurationType))
                .Union(deferredConfigs.Select(d => d.Key).Select(CreateItem), comparer)
                .ToList();
            return result;
        }

        private static ConfigurationTypeItem CreateItem(string typeId)
        {
            var result = new ConfigurationTypeItem
                             {
                                 TypeId = typeId,
                             };
            return result;
        }

        private void grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Marks every cell value as already formatted, so the grid skips its own conversion.
            e.FormattingApplied = true;
        }

        /// <summary>
        /// Refills the website column from each row's site cell. Only cells holding a long site id
        /// are updated; others are left as they are.
        /// </summary>
        private void UpdateWebSiteDesignationColumn()
        {
            if (this.map == null || this.map.Count < 1)
            {
                return;
            }

            foreach (DataGridViewRow row in this.grid.Rows)
            {
                object cellValue = row.Cells[dstSiteColumn.Index].Value;
                if (cellValue is long)
                {
                    long siteId = (long)cellValue;
                    WebsiteInfoItem site = this.sites.FirstOrDefault(s => s.Id == siteId);
                    if (site == null)
                    {
                        row.Cells[webSiteDesignation.Index].Value = string.Empty;                        
                    }
                    else
                    {
                        row.Cells[webSiteDesignation.Index].Value = site.Text;
                    }
                }
            }
        }
    }
}
