/*
 * Shows a grid where each source web interface configuration can be checked and mapped to a
 * destination configuration on the target service, or to a new one defined through a dialog.
 * SetData must run first: it binds the wizard's map items to the grid and builds the destination
 * combo list. Grid and menu handlers then edit the shared map items in place, committing each cell
 * change at once. Choosing the "new" entry opens a dialog, records the result in newWebConfigs and
 * rebuilds the destination list. ValidateData, also run when the grid is validating, rejects an
 * empty selection, checked rows with no destination, and two rows sharing one destination.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.UI.Forms.Dialogs.NewWebConfig;
using Daldalio.Adaxes.Web.Migration.UI.Resources;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Strings = Daldalio.Adaxes.Web.Migration.UI.Resources.Strings;

namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration
{
	public partial class InterfaceTypesPageContent : UserControl
	{
		/// <summary>
		/// The wizard's own list; the grid is bound to an array of the same items, so row indexes
		/// line up with this list.
		/// </summary>
		private List<ConfigurationMapItem> configMap;
		/// <summary>
		/// Destination selected before the last combo change, restored when the new-configuration
		/// dialog is cancelled.
		/// </summary>
		private DestinationConfigItem lastDestinationConfigItem;

		public InterfaceTypesPageContent()
		{
			InitializeComponent();

			// These aliases are only set after InitializeComponent has created the columns.
			checkColumn = checkedDataGridViewCheckBoxColumn;
			srcDesignationColumn = srcDesignationDataGridViewTextBoxColumn;
		}

		internal void SetData(IMigrateConfigurationWizard wizard)
		{
			using (new WaitCursor())
			{
				configMap = wizard.ConfigMap;
				configMapsBs.DataSource = configMap.ToArray();
				ResetDstConfigsBindingSource(wizard.ServiceWebConfigs);
			}

			// The original header is cached on the first call, so later calls don't append the
			// host name twice; a header "Migrate to" on host h1 becomes "Migrate to (h1)" each
			// time.
			if (String.IsNullOrEmpty(initialMigrateToText))
			{
				initialMigrateToText = grid.Columns[dstConfigColumn.Index].HeaderText;
			}

			String machineName = wizard.AdaxesServiceInfo.Service.DnsHostName;
			String text = String.Format(CultureInfo.InvariantCulture, "{0} ({1})", initialMigrateToText, machineName);
			grid.Columns[dstConfigColumn.Index].HeaderText = text;
		}

		public bool ValidateData()
		{
			// Reads the array bound by SetData; fails if SetData has not run.
			List<ConfigurationMapItem> items = ((ConfigurationMapItem[]) configMapsBs.DataSource).ToList();
			if (items.Count == 0)
			{
				return true;
			}
			// With rows present but none checked, the balloon points at the first cell.
			if (items.Count(i => i.Checked) == 0)
			{
				ShowBalloon(grid[0, 0], Strings.NoWebInterfaceSelectedCaption,
					Strings.RestoreWizardSelectInterfaceTypes);
				return false;
			}

			for (Int32 i = 0; i < items.Count; ++i)
			{
				ConfigurationMapItem item = items[i];
				if (item.Checked && item.DestinationConfig == null)
				{
					String message = String.Format(
						CultureInfo.InvariantCulture,
						Resources.Strings.MigrateWizardEmptyInterfaceTypeTemplate,
						item.SourceConfigName);
					ShowBalloon(grid[dstConfigColumn.DisplayIndex, i], Strings.NoWebInterfaceSelectedCaption, message);
					return false;
				}
			}

			// Maps each destination UniqueId (case-insensitive) to the first source row using it;
			// destinations with an empty id are skipped. If rows A and B are both checked and map
			// to id X, the balloon appears on B and names A.
			Dictionary<String, String> dstUid2Source = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
			for (Int32 i = 0; i < items.Count; ++i)
			{
				if (items[i].Checked && items[i].DestinationConfig != null)
				{
					String dstUid = items[i].DestinationConfig.UniqueId;
					if (!String.IsNullOrEmpty(dstUid))
					{
						if (dstUid2Source.ContainsKey(dstUid))
						{
							String srcName = dstUid2Source[dstUid];
							String message = String.Format(CultureInfo.CurrentCulture,
								Resources.Strings.MigrateWizardRepeatedInterfaceTypeTemplate,
								items[i].DestinationConfig.DisplayName,
								srcName);
							ShowBalloon(grid[dstConfigColumn.DisplayIndex, i],
								Strings.InterfaceAlreadySelectedError, message);
							return false;
						}
						else
						{
							dstUid2Source.Add(dstUid, items[i].SourceConfigName);
						}
					}
				}
			}

			return true;
		}

		private void ShowBalloon(DataGridViewCell cell, string title, string message)
		{
			Rectangle cellRect = grid.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
			// Aims at the cell centre, except on the destination column, where it uses the left
			// edge.
			Point balloonRelativeXy = new Point(cellRect.X + cellRect.Width/2, cellRect.Y + cellRect.Height/2);
			if (dstConfigColumn.DisplayIndex == cell.ColumnIndex)
			{
				balloonRelativeXy.X = cellRect.X;
			}
			BalloonHelper.ShowBalloon(grid.Parent, components, balloonRelativeXy, ToolTipIcon.Error, title,
				message);
		}

		private void GridValidating(object sender, CancelEventArgs e)
		{
			// Cancelling keeps the focus in the grid until the mapping is valid.
			e.Cancel = !ValidateData();
		}

		private void ContextMenuOpening(object sender, CancelEventArgs e)
		{
			DataGridViewSelectedRowCollection selRange = grid.SelectedRows;
			// Copy and toggle act on the selection, so both are disabled when no row is selected.
			copyToolStripMenuItem.Enabled = selRange.Count > 0;
			toggleToolStripMenuItem.Enabled = copyToolStripMenuItem.Enabled;
		}

		private void CopyToolStripMenuItemClick(object sender, EventArgs e)
		{
			if (!copyToolStripMenuItem.Enabled)
			{
				return;
			}
			ConfigurationMapItem current = (ConfigurationMapItem) configMapsBs.Current;
			String clipboardText;
			if (current.DestinationConfig == null)
			{
				clipboardText = current.SourceConfigName;
			}
			else
			{
				// Tab-separated "source - destination"; only the source name when no destination
				// is set.
				clipboardText = String.Format(CultureInfo.InvariantCulture, "{0}\t-\t{1}",
					current.SourceConfigName,
					current.DestinationConfig.DisplayName);
			}
			Clipboard.SetText(clipboardText);
		}

		private void ToggleToolStripMenuItemClick(object sender, EventArgs e)
		{
			if (!toggleToolStripMenuItem.Enabled)
			{
				return;
			}
			foreach (DataGridViewRow row in grid.SelectedRows)
			{
				// Works because configMap and the bound array hold the same items in the same
				// order.
				ConfigurationMapItem item = configMap[row.Index];
				item.Checked = !item.Checked;
			}
			// Makes the grid re-read the flipped Checked values.
			configMapsBs.ResetBindings(true);
		}

		private void SelectAllToolStripMenuItemClick(object sender, EventArgs e)
		{
			// Layout is suspended so selecting many rows refreshes the grid once.
			grid.SuspendLayout();
			foreach (DataGridViewRow row in grid.Rows)
			{
				row.Selected = true;
			}
			grid.ResumeLayout(true);
		}

		private void GridCurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			// Commits checkbox and combo changes to the bound item straight away instead of when
			// the cell is left.
			grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
		}

		private void GridCellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// A negative row index is the header row.
			if (e.RowIndex < 0)
			{
				return;
			}
			grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
			// Double-clicking the checkbox or the source name toggles every selected row.
			if (checkColumn.DisplayIndex == e.ColumnIndex || srcDesignationColumn.DisplayIndex == e.ColumnIndex)
			{
				ToggleToolStripMenuItemClick(this, EventArgs.Empty);
			}
		}

		private void GridCellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0 || e.ColumnIndex < 0)
			{
				return;
			}
			// Read-only cells, such as the source name, start no edit.
			if (grid[e.ColumnIndex, e.RowIndex].ReadOnly)
			{
				return;
			}
			grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
			if (dstConfigColumn.DisplayIndex == e.ColumnIndex)
			{
				// One click opens the destination list instead of needing a second click to drop
				// it down.
				grid.BeginEdit(true);
				ComboBox comboBox = (ComboBox) grid.EditingControl;
				comboBox.IntegralHeight = true;
				// Attached each time the list is opened and removed again in
				// ComboOnDropDownClosed.
				comboBox.DropDownClosed += ComboOnDropDownClosed;
				comboBox.DroppedDown = true;
				return;
			}
		}

		private void ComboOnDropDownClosed(object sender, EventArgs eventArgs)
		{
			ComboBox comboBox = (ComboBox) sender;
			comboBox.DropDownClosed -= ComboOnDropDownClosed;
			Object selectedItem = comboBox.SelectedItem;
			// Clearing and reassigning the same item raises a change, so the selection is pushed
			// to the cell even if unchanged.
			comboBox.SelectedItem = null;
			comboBox.SelectedItem = selectedItem;
		}

		private void GridDataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Cell value errors, such as a value missing from the rebuilt list, are ignored
			// instead of shown.
			e.Cancel = true;
			e.ThrowException = false;
		}

		private void grid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			ComboBox tb = e.Control as ComboBox;
			if (tb == null)
			{
				return;
			}
			Int32 index = grid.CurrentCell.ColumnIndex;
			if (dstConfigColumn.DisplayIndex == index)
			{
				lastDestinationConfigItem = (DestinationConfigItem) tb.SelectedItem;
				// The grid reuses its editing control, so the handler is removed first to avoid
				// subscribing it twice.
				tb.SelectionChangeCommitted -= ConfigsCombo_SelectionChangeCommitted;
				tb.SelectionChangeCommitted += ConfigsCombo_SelectionChangeCommitted;
			}
		}

		private void ConfigsCombo_SelectionChangeCommitted(object sender, EventArgs e)
		{
			DataGridViewComboBoxEditingControl dataGrid = sender as DataGridViewComboBoxEditingControl;
			if (dataGrid == null)
			{
				lastDestinationConfigItem = null;
				return;
			}
			if (grid.CurrentCell.ColumnIndex != dstConfigColumn.DisplayIndex)
			{
				return;
			}
			DestinationConfigItem item = (DestinationConfigItem) dataGrid.SelectedItem;
			// Ordinary choices are remembered; only the "new" placeholder opens the dialog.
			if (!item.IsNewItem)
			{
				lastDestinationConfigItem = item;
				return;
			}

			// Names of existing and pending configurations (placeholders skipped) are collected
			// case-insensitively and handed to the dialog.
			HashSet<String> configNames = new HashSet<String>(StringComparer.OrdinalIgnoreCase);
			HashSet<String> displayNames = new HashSet<String>(StringComparer.OrdinalIgnoreCase);
			foreach (var innerItem in dataGrid.Items)
			{
				DestinationConfigItem innerDstItem = innerItem as DestinationConfigItem;
				if (innerDstItem == null || innerDstItem.IsEmptyItem || innerDstItem.IsNewItem)
				{
					continue;
				}
				String configName = innerDstItem.ConfigName;
				if (!configNames.Contains(configName))
				{
					configNames.Add(configName);
				}
				String displayName = innerDstItem.DisplayName;
				if (!displayNames.Contains(displayName))
				{
					displayNames.Add(displayName);
				}
			}
			String newConfigName;
			String newConfigDisplayName;
			Boolean currentComputerOnly;
			using (NewWebConfigDialog dlg = new NewWebConfigDialog(configNames, displayNames))
			{
				if (dlg.ShowDialog(ParentForm) != DialogResult.OK)
				{
					if (lastDestinationConfigItem == null)
					{
						// Index 0 is the empty placeholder that ResetDstConfigsBindingSource
						// always puts first.
						dataGrid.SelectedIndex = 0;
					}
					else
					{
						dataGrid.SelectedValue = lastDestinationConfigItem;
					}
					dataGrid.EditingControlDataGridView.CancelEdit();
					return;
				}
				newConfigName = dlg.ConfigName;
				newConfigDisplayName = dlg.ConfigDisplayName;
				currentComputerOnly = dlg.CurrentComputerOnly;
			}

			// Pending new configurations are kept for the life of this control so every rebuild of
			// the list includes them.
			newWebConfigs.Add(new NewWebInterfaceInfo(newConfigName, newConfigDisplayName, currentComputerOnly));
			ResetDstConfigsBindingSource(lastKnownServiceConfigs);

			// A throwaway item gives the UniqueId that the rebuilt list's entry for the new
			// configuration will carry, so it can be found and selected.
			String newUniqueId = new DestinationConfigItem(newConfigName, newConfigDisplayName, currentComputerOnly).UniqueId;
			foreach (var innerItem in dataGrid.Items)
			{
				DestinationConfigItem innerDstItem = innerItem as DestinationConfigItem;
				if (innerDstItem == null || innerDstItem.IsEmptyItem || innerDstItem.IsNewItem)
				{
					continue;
				}
				String configUniqueId = innerDstItem.UniqueId;
				if (String.IsNullOrEmpty(configUniqueId))
				{
					continue;
				}
				if (StringComparer.Ordinal.Equals(newUniqueId, configUniqueId))
				{
					lastDestinationConfigItem = innerDstItem;
					dataGrid.SelectedValue = lastDestinationConfigItem;
					return;
				}
			}
		}

		private void ResetDstConfigsBindingSource(IEnumerable<IAdmWebUITypeConfiguration> serviceWebConfigs)
		{
			// Kept so the list can be rebuilt later with the same service configurations plus new
			// ones.
			lastKnownServiceConfigs = serviceWebConfigs;

			List<DestinationConfigItem> itemCache = new List<DestinationConfigItem>();

			foreach (IAdmWebUITypeConfiguration webUiConfiguration in serviceWebConfigs)
			{
				DestinationConfigItem item = new DestinationConfigItem(webUiConfiguration);
				itemCache.Add(item);
			}
			foreach (NewWebInterfaceInfo newWebConfig in newWebConfigs)
			{
				DestinationConfigItem item = new DestinationConfigItem(newWebConfig.Name, newWebConfig.DisplayName,
					newWebConfig.CurrentComputerOnly);
				itemCache.Add(item);
			}

			// Order is fixed: empty placeholder, service configurations, pending new ones, then
			// the "new" placeholder; capacity is the item count plus these two.
			List<DestinationConfigItem> list = new List<DestinationConfigItem>(itemCache.Count + 2)
			{
				DestinationConfigItem.CreateEmptyInstance()
			};
			list.AddRange(itemCache);
			list.Add(DestinationConfigItem.CreateNewItemInstance());

			dstConfigsBs.SuspendBinding();
			{
				// Clearing the source first forces a full rebind even when the list contents look
				// the same.
				dstConfigsBs.DataSource = null;
				dstConfigsBs.DataSource = list;
			}
			dstConfigsBs.ResumeBinding();

			// The rebuild creates new item instances, so each cell value is swapped for the new
			// instance with the same UniqueId (invariant, case-insensitive); otherwise the combo's
			// "Self" value member would no longer find it.
			foreach (DataGridViewRow row in grid.Rows)
			{
				DestinationConfigItem ms = row.Cells[dstConfigColumn.Index].Value as DestinationConfigItem;
				if (ms != null)
				{
					String uid = ms.UniqueId;
					if (!String.IsNullOrEmpty(uid))
					{
						foreach (DestinationConfigItem si in itemCache)
						{
							if (si != null && StringComparer.InvariantCultureIgnoreCase.Equals(si.UniqueId, uid))
							{
								row.Cells[dstConfigColumn.Index].Value = si;
								break;
							}
						}
					}
				}
			}
		}

		private void grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			// Marks the value as already formatted, so the grid applies no conversion of its own.
			e.FormattingApplied = true;
		}

		#region Vars to update localization

		private DataGridViewCheckBoxColumn checkColumn;
		private DataGridViewTextBoxColumn srcDesignationColumn;
		private IEnumerable<IAdmWebUITypeConfiguration> lastKnownServiceConfigs;
		private string initialMigrateToText;

		/// <summary>
		/// Readonly list reused across rebuilds; entries are only ever added.
		/// </summary>
		private readonly List<NewWebInterfaceInfo> newWebConfigs = new List<NewWebInterfaceInfo>();

		/// <summary>
		/// Immutable record of a configuration defined in the dialog but not yet on the service.
		/// </summary>
		private class NewWebInterfaceInfo
		{
			private string name;
			private string displayName;
			private bool currentComputerOnly;

			public NewWebInterfaceInfo(string name, string displayName, bool currentComputerOnly)
			{
				this.name = name;
				this.displayName = displayName;
				this.currentComputerOnly = currentComputerOnly;
			}

			public string Name
			{
				get { return name; }
			}

			public string DisplayName
			{
				get { return displayName; }
			}

			public bool CurrentComputerOnly
			{
				get { return currentComputerOnly; }
			}
		}

		#endregion
	}
}
