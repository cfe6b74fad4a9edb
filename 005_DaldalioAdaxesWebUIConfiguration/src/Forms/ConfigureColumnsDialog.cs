/*
 * Lets the user edit a list of grid columns held in a WebInterfaceGridViewColumnsSettings object:
 * add, delete and reorder columns, and for each usage context override whether a column is shown
 * by default. Each list item carries its column object in Tag and its display flag in the Tag of
 * its second subitem. When the selection changes, the checkbox and combobox pairs are filled from
 * every selected column; where the columns disagree they show an indeterminate check state or no
 * selected value. On deselection the controls are written back to the column objects.
 * SaveColumnsSettings rebuilds the settings' item list in list-view order, and IsBusy keeps the
 * change handlers from acting while controls are filled by code.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.WinForms.Common.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.ConfigureColumns;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Configuration.Properties;
using Image = System.Drawing.Image;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
	/// <summary>
	/// The four overrides below (SaveSettings, LoadSettings, UpdateData, IsModified) point the
	/// ConfigurationSettingsBaseForm members at columnsSettings and the list view.
	/// </summary>
	internal class ConfigureColumnsDialog : ConfigurationSettingsBaseForm
	{
		/// <summary>
		/// Created in InitializeComponent and used for localized strings in AddColumn, DeleteColumn
		/// and the reset log message.
		/// </summary>
		private ComponentResourceManager resources;
		/// <summary>
		/// Edited in place: its Items list is cleared and refilled from the list view, and the
		/// column objects are the same instances stored in each item's Tag.
		/// </summary>
		private WebInterfaceGridViewColumnsSettings columnsSettings;
		/// <summary>
		/// Schema for the settings' configuration type, handed to AddPropertyDialog when a column
		/// is added.
		/// </summary>
		private IAdmServiceSchema schema;

		public ConfigureColumnsDialog(WebInterfaceGridViewColumnsSettings columnsSettings)
		{
			InitializeComponent();

			this.columnsSettings = columnsSettings;

			schema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(columnsSettings.ConfigurationType, e => { });

			// Both loads run here, before the Load event calls LoadColumns, so
			// columnsSettings.Items is filled when the list view is built.
			columnsSettings.Load();
			columnsSettings.LoadDataFromService();

			// This subscription comes after the designer-wired save handler, so controls are
			// re-enabled only after the deselected column has been written back.
			columnListView.ItemSelectionChanged +=
				(sender, args) => this.UpdateControls();

			var moveDownImage = Properties.Resources.MoveDown;
			// Black pixels become transparent, and the designer placeholder text is cleared so it
			// does not draw over the arrow image.
			moveDownImage.MakeTransparent(System.Drawing.Color.Black);
			moveDownButton.Text = "";
			moveDownButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			moveDownButton.Image = moveDownImage;

			var moveUpImage = Properties.Resources.MoveUp;
			moveUpImage.MakeTransparent(System.Drawing.Color.Black);
			moveUpButton.Text = "";
			moveUpButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			moveUpButton.Image = moveUpImage;
		}

		private void resetToDefaultsButton_Click(object sender, EventArgs e)
		{
			DialogResult result = MessageBox.Show(
				Resources.Strings.ResetSettingsConfirmation,
				this.Text,
				MessageBoxButtons.YesNoCancel,
				MessageBoxIcon.Warning,
				MessageBoxDefaultButton.Button1,
				MainForm.CurrentCultureMessageBoxOptions
			);
			// Only Yes resets; No and Cancel do nothing. The message is logged only when the reset
			// was saved.
			if (result == DialogResult.Yes && ResetToDefault())
			{
				ConfiguratorLogger.Log(MessageType.Information, resources.GetString("configurationSettingsResetMessage"));
			}
		}

		private void columnListContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Toggle and copy need a focused item. Select-all is disabled once every item is
			// already selected.
			columnListToggleStripMenuItem.Enabled = (columnListView.FocusedItem != null);
			columnListCopyStripMenuItem.Enabled = (columnListView.FocusedItem != null);
			columnListSelectAllStripMenuItem.Enabled = (columnListView.Items.Count != columnListView.SelectedItems.Count);
		}

		private void columnListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			// Only deselection is handled, while the right-hand controls still show the departing
			// column's values and before SelectedIndexChanged reloads them for the new selection.
			// SaveColumn writes overrides only for items still marked Selected, so the deselected
			// column's overrides are written explicitly here.
			if (!e.IsSelected)
			{
				// Save current column configuration
				SaveColumn(e.Item);
				WebInterfaceGridViewColumnSettings deselectedColumn = e.Item.Tag as WebInterfaceGridViewColumnSettings;
				if (deselectedColumn != null)
				{
					SaveColumnSettings(deselectedColumn);
				}

				// item became unselected, 
				// save display setting even if selection changed
				SaveColumnsSettings();
			}
		}

		/// <summary>
		/// Refills the right-hand controls from the current selection; this does nothing when the
		/// selection is empty.
		/// </summary>
		private void columnListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Load column configuration
			LoadColumnsSettings();
		}

		private void updateControlsEvent(object sender, EventArgs e)
		{
			UpdateControls();
		}

		private void columnCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Checking a usage box while the customize box is indeterminate (selected columns
			// disagree) turns it Checked, so SaveColumnSettings then sets OverrideDefaultSettings
			// to true on every selected column. IsBusy keeps this from happening during
			// LoadColumnsSettings.
			if (!IsBusy &&
				((CheckBox)sender).CheckState == CheckState.Checked &&
				customizeSettingsCheckBox.CheckState == CheckState.Indeterminate)
			{
				customizeSettingsCheckBox.CheckState = CheckState.Checked;
			}
			UpdateControls();
		}

		private void addButton_Click(object sender, EventArgs e)
		{
			AddColumn();
		}

		private void deleteButton_Click(object sender, EventArgs e)
		{
			DeleteColumn();
		}

		private void moveDownButton_Click(object sender, EventArgs e)
		{
			Dialogs.ConfigureColumns.Helper.MoveDown(columnListView);
		}

		private void moveUpButton_Click(object sender, EventArgs e)
		{
			Dialogs.ConfigureColumns.Helper.MoveUp(columnListView);
		}

		private void configureColumnsDialog_Load(object sender, EventArgs e)
		{
			InitializeControls();
		}

		private void columnComboBox_TextChanged(object sender, EventArgs e)
		{
			// LoadOverrideSettings sets SelectedItem, which raises TextChanged; IsBusy stops that
			// programmatic change from altering check states.
			if (IsBusy)
			{
				return;
			}
			ColumnComboBox comboBox = sender as ColumnComboBox;
			if (comboBox == null)
			{
				return;
			}

			// Picking a value while the pair is indeterminate checks the box, so
			// SaveOverrideSettings no longer skips this usage. The checkbox handler is called
			// directly to promote the customize box and refresh the enabled states.
			if (comboBox.ColumnCheckBox.CheckState == CheckState.Indeterminate)
			{
				comboBox.ColumnCheckBox.CheckState = CheckState.Checked;
				columnCheckBox_CheckedChanged(comboBox.ColumnCheckBox, EventArgs.Empty);
			}
		}

		protected override bool SaveSettings()
		{
			return WebInterfaceConfigurationManager.Instance.SaveConfigurationSettings(columnsSettings, null);
		}

		protected override void LoadSettings()
		{
			columnsSettings.Load();
		}

		protected override void UpdateData(bool save)
		{
			// With save true the list view is copied into columnsSettings; with false the
			// right-hand controls are refilled from the selection.
			UpdateColumns(save);
		}

		protected override bool IsModified()
		{
			return columnsSettings.IsModified();
		}

		#region Private Members

		private void InitializeControls()
		{
			AddOnChangeHandlerToColumnComboBoxes();
			LoadColumns();
		}

		private void UpdateColumns(bool save)
		{
			if (save)
			{
				SaveColumnsSettings();
			}
			else
			{
				LoadColumnsSettings();
			}
		}

		private void SaveColumnsSettings()
		{
			// Rebuilding in list-view order is what makes moves made with the up and down buttons
			// persist.
			columnsSettings.Items.Clear();
			foreach (ListViewItem item in columnListView.Items)
			{
				SaveColumn(item);
				columnsSettings.Items.Add(item.Tag as WebInterfaceGridViewColumnSettings);
			}
		}

		private void SaveColumn(ListViewItem item)
		{
			WebInterfaceGridViewColumnSettings column = item.Tag as WebInterfaceGridViewColumnSettings;
			if (column == null)
			{
				return;
			}
			// The flag lives in the Tag of subitem 1, set in AddColumnItem; Convert.ToBoolean
			// turns a null Tag into false.
			column.DisplayByDefault = Convert.ToBoolean(item.SubItems[1].Tag, System.Globalization.CultureInfo.CurrentCulture);

			if (item.Selected)
			{
				SaveColumnSettings(column);
			}
		}

		private void SaveColumnSettings(WebInterfaceGridViewColumnSettings column)
		{
			// Indeterminate means the selected columns differ, so each keeps its own
			// OverrideDefaultSettings.
			if (customizeSettingsCheckBox.CheckState != CheckState.Indeterminate)
			{
				column.OverrideDefaultSettings = customizeSettingsCheckBox.Checked;
			}
			// Each of the ten usages is paired with one combobox, and the same pairing is used in
			// LoadColumnsSettings.
			SaveOverrideSettings(column, DirectoryGridViewUsage.BrowseActiveDirectory, browsingComboBox);
			SaveOverrideSettings(column, DirectoryGridViewUsage.BusinessUnitViewer, businessUnitsComboBox);
			SaveOverrideSettings(column, DirectoryGridViewUsage.SearchComponent, directorySearchComboBox);
			SaveOverrideSettings(column, DirectoryGridViewUsage.ReportsComponent, reportsComboBox);
			SaveOverrideSettings(column, DirectoryGridViewUsage.FavoritesComponent, favoritesComboBox);
			SaveOverrideSettings(column, DirectoryGridViewUsage.BasketComponent, basketComboBox);
			SaveOverrideSettings(column, DirectoryGridViewUsage.MyTeamComponent, myTeamComboBox);
			SaveOverrideSettings(column, DirectoryGridViewUsage.MyDepartmentComponent, myDepartmentComboBox);
			SaveOverrideSettings(column, DirectoryGridViewUsage.MyManagedObjectsComponent, myManagedObjectsComboBox);
			SaveOverrideSettings(column, DirectoryGridViewUsage.SelectObjectControl, selectingComboBox);
		}

		private void LoadColumns()
		{
			// Redraw is suspended while the list is rebuilt. The first item is selected so the
			// right-hand controls show a column, and UpdateControls then sets the enabled states.
			columnListView.SuspendLayout();
			columnListView.BeginUpdate();

			columnListView.Items.Clear();
			foreach (WebInterfaceGridViewColumnSettings column in columnsSettings.Items)
			{
				AddColumnItem(column);
			}
			if (columnListView.Items.Count > 0)
			{
				columnListView.Items[0].Selected = true;
			}

			columnListView.EndUpdate();
			columnListView.ResumeLayout(false);

			UpdateControls();
		}

		private void LoadColumnsSettings()
		{
			// With nothing selected the controls keep whatever they showed before.
			if (columnListView.SelectedItems.Count == 0)
			{
				return;
			}
			IsBusy = true;

			WebInterfaceGridViewColumnSettings column =
				columnListView.SelectedItems[0].Tag as WebInterfaceGridViewColumnSettings;

			if (column == null)
			{
				return;
			}
			// Starts from the first selected column's flag. Any column that differs makes the
			// state Indeterminate, and it stays that way; for example, flags true, false, true
			// give Checked, then Indeterminate, then still Indeterminate.
			CheckState defaultCustomUICheckState = column.OverrideDefaultSettings ? CheckState.Checked : CheckState.Unchecked;

			List<WebInterfaceGridViewColumnSettings> settings = new List<WebInterfaceGridViewColumnSettings>();
			foreach (ListViewItem selectedItem in columnListView.SelectedItems)
			{
				column = selectedItem.Tag as WebInterfaceGridViewColumnSettings;
				if (column != null)
				{
					settings.Add(column);
					if (column.OverrideDefaultSettings != (defaultCustomUICheckState == CheckState.Checked))
					{
						defaultCustomUICheckState = CheckState.Indeterminate;
					}
				}
			}
			customizeSettingsCheckBox.CheckState = defaultCustomUICheckState;

			LoadOverrideSettings(settings, DirectoryGridViewUsage.BrowseActiveDirectory, browsingComboBox);
			LoadOverrideSettings(settings, DirectoryGridViewUsage.BusinessUnitViewer, businessUnitsComboBox);
			LoadOverrideSettings(settings, DirectoryGridViewUsage.SearchComponent, directorySearchComboBox);
			LoadOverrideSettings(settings, DirectoryGridViewUsage.ReportsComponent, reportsComboBox);
			LoadOverrideSettings(settings, DirectoryGridViewUsage.FavoritesComponent, favoritesComboBox);
			LoadOverrideSettings(settings, DirectoryGridViewUsage.BasketComponent, basketComboBox);
			LoadOverrideSettings(settings, DirectoryGridViewUsage.MyTeamComponent, myTeamComboBox);
			LoadOverrideSettings(settings, DirectoryGridViewUsage.MyDepartmentComponent, myDepartmentComboBox);
			LoadOverrideSettings(settings, DirectoryGridViewUsage.MyManagedObjectsComponent, myManagedObjectsComboBox);
			LoadOverrideSettings(settings, DirectoryGridViewUsage.SelectObjectControl, selectingComboBox);

			IsBusy = false;
		}

		/// <summary>
		/// Needs at least one column (columns[0]). The checkbox is Checked if every column has an
		/// override for the usage, Unchecked if none does, and Indeterminate if mixed. The value is
		/// DisplayByDefault or NeverDisplay when all columns agree, with a missing override
		/// counting as NeverDisplay, and null otherwise. Example: A overrides with display true and
		/// B has none, so the box is Indeterminate and the value null. Items compare by reference
		/// because both values are shared static instances.
		/// </summary>
		private static void LoadOverrideSettings(
			IList<WebInterfaceGridViewColumnSettings> columns,
			DirectoryGridViewUsage usage,
			ColumnComboBox comboBox)
		{
			// try to get setting from first selected
			ComboBoxItem selectedValue;
			CheckState finalCheckBoxValue;
			WebInterfaceGridViewColumnOverrideSettings defaultSetting;
			if (columns[0].Overrides.TryGetValue(usage, out defaultSetting))
			{
				selectedValue = (defaultSetting.DisplayByDefault)
					? ColumnComboBox.DisplayByDefault
					: ColumnComboBox.NeverDisplay;
				finalCheckBoxValue = CheckState.Checked;
			}
			else
			{
				selectedValue = ColumnComboBox.NeverDisplay;
				finalCheckBoxValue = CheckState.Unchecked;
			}
			foreach (WebInterfaceGridViewColumnSettings column in columns)
			{
				// The return value is ignored; a missing entry is recognised below by
				// defaultSetting being null.
				column.Overrides.TryGetValue(usage, out defaultSetting);
				if ((defaultSetting != null) != (finalCheckBoxValue == CheckState.Checked))
				{
					finalCheckBoxValue = CheckState.Indeterminate;
				}
				// update value
				if (defaultSetting != null)
				{
					ComboBoxItem currentValue = (defaultSetting.DisplayByDefault)
						? ColumnComboBox.DisplayByDefault
						: ColumnComboBox.NeverDisplay;

					if (!ReferenceEquals(currentValue, selectedValue))
					{
						selectedValue = null;
					}					
				}
				else
				{
					ComboBoxItem currentValue = ColumnComboBox.NeverDisplay;

					if (!ReferenceEquals(currentValue, selectedValue))
					{
						selectedValue = null;
					}					
				}
			}
			comboBox.ColumnCheckBox.CheckState = finalCheckBoxValue;
			comboBox.SelectedItem = selectedValue;
		}

		/// <summary>
		/// Skipped when the pair is mixed or has no value, so each column keeps its own entry. A
		/// checked box creates or updates the entry; an unchecked box removes it.
		/// </summary>
		private static void SaveOverrideSettings(
			WebInterfaceGridViewColumnSettings column,
			DirectoryGridViewUsage usage,
			ColumnComboBox combo)
		{
			if ((combo.ColumnCheckBox.CheckState == CheckState.Indeterminate) || (combo.SelectedItem == null))
			{
				return;
			}
			if (combo.ColumnCheckBox.Checked)
			{
				WebInterfaceGridViewColumnOverrideSettings setting;
				if (!column.Overrides.TryGetValue(usage, out setting))
				{
					// A new entry takes the column's configuration type and is stored under its
					// usage key.
					setting = new WebInterfaceGridViewColumnOverrideSettings(column.ConfigurationType);
					setting.Usage = usage;
					column.Overrides[usage] = setting;
				}

				// save value
				setting.DisplayByDefault =
					(combo.SelectedItem == ColumnComboBox.DisplayByDefault);
			}
			else
			{
				column.Overrides.Remove(usage);
			}
		}

		private void UpdateControls()
		{
			// Reset is offered only when a default configuration object exists.
			resetToDefaultsButton.Enabled = (columnsSettings.DefaultConfigurationObject != null);

			bool isAnyColumnsSelected = columnListView.SelectedItems.Count > 0;
			
			// Delete is enabled if at least one selected column is not read-only.
			deleteButton.Enabled = isAnyColumnsSelected && CanDeleteSelectedColumns();

			customizeSettingsCheckBox.Enabled = isAnyColumnsSelected;
			// CheckBox.Checked is also true for Indeterminate, so a mixed selection still enables
			// the usage pairs. Each combobox additionally needs its own checkbox checked.
			bool isCustomizationEnabled = customizeSettingsCheckBox.Checked && customizeSettingsCheckBox.Enabled;

			directorySearchCheckBox.Enabled = isCustomizationEnabled;
			directorySearchComboBox.Enabled = isCustomizationEnabled && directorySearchCheckBox.Checked;

			browsingCheckBox.Enabled = isCustomizationEnabled;
			browsingComboBox.Enabled = isCustomizationEnabled && browsingCheckBox.Checked;

			reportsCheckBox.Enabled = isCustomizationEnabled;
			reportsComboBox.Enabled = isCustomizationEnabled && reportsCheckBox.Checked;

			businessUnitsCheckBox.Enabled = isCustomizationEnabled;
			businessUnitsComboBox.Enabled = isCustomizationEnabled && businessUnitsCheckBox.Checked;

			favoritesCheckBox.Enabled = isCustomizationEnabled;
			favoritesComboBox.Enabled = isCustomizationEnabled && favoritesCheckBox.Checked;

			basketCheckBox.Enabled = isCustomizationEnabled;
			basketComboBox.Enabled = isCustomizationEnabled && basketCheckBox.Checked;

			selectingCheckBox.Enabled = isCustomizationEnabled;
			selectingComboBox.Enabled = isCustomizationEnabled && selectingCheckBox.Checked;

			myTeamCheckBox.Enabled = isCustomizationEnabled;
			myTeamComboBox.Enabled = isCustomizationEnabled && myTeamCheckBox.Checked;

			myDepartmentCheckBox.Enabled = isCustomizationEnabled;
			myDepartmentComboBox.Enabled = isCustomizationEnabled && myDepartmentCheckBox.Checked;

			myManagedObjectsCheckBox.Enabled = isCustomizationEnabled;
			myManagedObjectsComboBox.Enabled = isCustomizationEnabled && myManagedObjectsCheckBox.Checked;

			moveDownButton.Enabled = Dialogs.ConfigureColumns.Helper.CanMoveDown(columnListView);
			moveUpButton.Enabled = Dialogs.ConfigureColumns.Helper.CanMoveUp(columnListView);
		}

		private bool CanDeleteSelectedColumns()
		{
			foreach (ListViewItem selectedItem in columnListView.SelectedItems)
			{
				WebInterfaceGridViewColumnSettings column = selectedItem.Tag as WebInterfaceGridViewColumnSettings;
				if ((column != null) && !column.ReadOnly)
				{
					return true;
				}
			}
			return false;
		}

		private ListViewItem AddColumnItem(WebInterfaceGridViewColumnSettings column)
		{
			// The item text is the display name, and Name holds the property name. The second
			// subitem has no text; its Tag holds the display flag.
			ListViewItem item = new ListViewItem(column.DisplayName);
			item.Name = column.Name;
			item.Tag = column;

			ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
			subItem.Tag = column.DisplayByDefault;
			item.SubItems.Add(subItem);

			columnListView.Items.Add(item);
			return item;
		}

		private void AddOnChangeHandlerToColumnComboBoxes()
		{
			// The handler is removed before it is added, so calling this again does not attach it
			// twice. Only controls placed directly on the form are found.
			foreach (ColumnComboBox combo in Controls.OfType<ColumnComboBox>())
			{
				combo.TextChanged -= new EventHandler(columnComboBox_TextChanged);
				combo.TextChanged += new EventHandler(columnComboBox_TextChanged);
			}
		}

		private bool ResetToDefault()
		{
			// The defaults are saved at once. If saving fails, false is returned and the list view
			// is not rebuilt.
			columnsSettings.ResetToDefault();
			columnsSettings.LoadDataFromService();

			if (!SaveSettings())
			{
				return false;
			}
			LoadColumns();
			return true;
		}

		private void AddColumn()
		{
			using (var dialog = new AddPropertyDialog(schema))
			{
				dialog.Title = resources.GetString("addColumnDialogTitle");
				dialog.Text = resources.GetString("addColumnDialogCaption");

				// Adds three attribute names to the dialog's ForceShowPropertiesByDefault set.
				AddExtraPropertiesVisibleByDefault(dialog.ForceShowPropertiesByDefault);

				if (dialog.ShowDialog() == DialogResult.OK)
				{
					// The empty-list guard matters because start index 0 is out of range when
					// there are no items. An existing column with the same display text is
					// reselected instead of being duplicated.
					ListViewItem item = columnListView.Items.Count > 0 ?
						columnListView.FindItemWithText(dialog.PropertyDisplayName, false, 0, false) :
						null;

					if (item == null)
					{
						// The new column holds only a name and display name. It reaches
						// columnsSettings.Items only when SaveColumnsSettings runs.
						WebInterfaceGridViewColumnSettings column = new WebInterfaceGridViewColumnSettings(columnsSettings.ConfigurationType);
						column.Name = dialog.PropertyName;
						column.DisplayName = dialog.PropertyDisplayName;
						item = AddColumnItem(column);
					}

					// Clearing the selection raises deselection events, which save the columns
					// that were selected before.
					columnListView.SelectedItems.Clear();
					item.Selected = true;
					item.Focused = true;
					columnListView.EnsureVisible(item.Index);
					columnListView.Focus();
				}
			}
		}

		private void DeleteColumn()
		{
			if (columnListView.SelectedItems.Count == 0)
			{
				return;
			}

			string confirmDeleteString = resources.GetString((columnListView.SelectedItems.Count > 1) ? "confirmColumnDeletion" : "confirmColumnsDeletion");
			if (DialogResult.Yes != MessageBox.Show(confirmDeleteString, Strings.ConfirmDeletion,
					MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
					MainForm.CurrentCultureMessageBoxOptions))
			{
				return;
			}

			// The first selected index is kept before removal. The loop runs backwards so that
			// removing items does not shift the positions still to be visited, and read-only items
			// stay selected.
			int index = columnListView.SelectedIndices[0];
			for (int i = columnListView.SelectedItems.Count - 1; i >= 0; i--)
			{
				ListViewItem item = columnListView.SelectedItems[i];
				var settings = item.Tag as WebInterfaceGridViewColumnSettings;
				if ((settings != null) && !settings.ReadOnly)
				{
					columnListView.Items.Remove(item);
				}
			}

			// If read-only items remain selected, focus moves to the first of them. Otherwise the
			// item now at the old index is selected; for example, removing indices 2 and 3 moves
			// the former item 4 to index 2.
			if (columnListView.SelectedItems.Count > 0)
			{
				index = columnListView.SelectedIndices[0];
			}

			// select next element
			if ((index >= 0) && (index < columnListView.Items.Count))
			{
				ListViewItem item = columnListView.Items[index];
				columnListView.EnsureVisible(index);
				item.Focused = true;
				if (columnListView.SelectedItems.Count <= 0)
				{
					item.Selected = true;
				}
			}
			columnListView.Focus();

			UpdateControls();
		}

		/// <summary>
		/// Changes the caller's set in place.
		/// </summary>
		private static void AddExtraPropertiesVisibleByDefault(HashSet<string> properties)
		{
			properties.Add("accountExpires");
			properties.Add("lastLogon");
			properties.Add("unicodePwd");
		}

		#region ColumnComboBox

		/// <summary>
		/// Defines combobox widget for column customization
		/// </summary>
		class ColumnComboBox : ComboBox
		{
			/// <summary>
			/// Both items are the shared static instances, which is why the reference comparisons
			/// elsewhere work across all ten comboboxes. DropDownList prevents typed text.
			/// </summary>
			public ColumnComboBox(CheckBox columnCheckBox)
			{
				this.columnCheckBox = columnCheckBox;
				InitializeStaticMembers();

				this.DropDownStyle = ComboBoxStyle.DropDownList;
				Items.Add(NeverDisplay);
				Items.Add(DisplayByDefault);
			}

			public CheckBox ColumnCheckBox
			{
				get { return columnCheckBox; }
			}

			private static void InitializeStaticMembers()
			{
				// The two items are created once, on the first construction, from the dialog's
				// resource file.
				if (ColumnComboBox.DisplayByDefault == null || ColumnComboBox.NeverDisplay == null)
				{
					var componentResourceManager = new ComponentResourceManager(typeof(ConfigureColumnsDialog));
					ColumnComboBox.DisplayByDefault = new ComboBoxItem("displayByDefault", componentResourceManager.GetString("displayByDefault"));
					ColumnComboBox.NeverDisplay = new ComboBoxItem("neverDisplay", componentResourceManager.GetString("neverDisplay"));
				}
			}
			#region Static members

			/// <summary>
			/// Shared by every instance and null until the first ColumnComboBox is constructed.
			/// </summary>
			public static ComboBoxItem DisplayByDefault;
			public static ComboBoxItem NeverDisplay;

			#endregion

			#region Private members

			/// <summary>
			/// The checkbox that decides whether this combobox's usage override applies.
			/// </summary>
			private CheckBox columnCheckBox;

			#endregion
		}

		#endregion

		#endregion //Private Members

		#region Windows Form Designer generated code

		private IContainer components;
		private Label titleLabel;
		private Label availableColumnsLabel;
		private Label displayByDefaultLabel;
		private ListViewEx columnListView;
		private ContextMenuStrip columnListContextMenuStrip;
		private WinForms.Common.Controls.ListViewCopyStripMenuItem columnListCopyStripMenuItem;
		private ListViewToggleStripMenuItem columnListToggleStripMenuItem;
		private ToolStripSeparator columnListSeparatorMenuItem;
		private WinForms.Common.Controls.ListViewSelectAllStripMenuItem columnListSelectAllStripMenuItem;
		private CheckBox customizeSettingsCheckBox;
		private CheckBox directorySearchCheckBox;
		private ColumnComboBox directorySearchComboBox;
		private CheckBox browsingCheckBox;
		private ColumnComboBox browsingComboBox;
		private Button addButton;
		private Button deleteButton;
		private CheckBox reportsCheckBox;
		private ColumnComboBox reportsComboBox;
		private CheckBox businessUnitsCheckBox;
		private ColumnComboBox businessUnitsComboBox;
		private CheckBox favoritesCheckBox;
		private ColumnComboBox favoritesComboBox;
		private CheckBox basketCheckBox;
		private ColumnComboBox basketComboBox;
		private CheckBox selectingCheckBox;
		private ColumnComboBox selectingComboBox;
		private CheckBox myTeamCheckBox;
		private ColumnComboBox myTeamComboBox;
		private CheckBox myDepartmentCheckBox;
		private ColumnComboBox myDepartmentComboBox;
		private CheckBox myManagedObjectsCheckBox;
		private ColumnComboBox myManagedObjectsComboBox;
		private Label separatorLabel;
		private Button okButton;
		private Button cancelButton;
		private Button applyButton;
		private Button resetToDefaultsButton;
		private Button moveDownButton;
		private Button moveUpButton;

		/// <summary>
		/// Disposes the components container, then the base form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Also creates the resources field used later by the constructor and handlers. Each
		/// ColumnComboBox is built with its paired checkbox, and each usage checkbox is wired to
		/// columnCheckBox_CheckedChanged. The combobox TextChanged handlers are attached at Load
		/// rather than here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.resources = new ComponentResourceManager(typeof(ConfigureColumnsDialog));
			this.titleLabel = new Label();
			this.availableColumnsLabel = new Label();
			this.displayByDefaultLabel = new Label();
			this.columnListView = new ListViewEx();
			this.columnListContextMenuStrip = new ContextMenuStrip();
			this.columnListCopyStripMenuItem = new WinForms.Common.Controls.ListViewCopyStripMenuItem();
			this.columnListToggleStripMenuItem = new ListViewToggleStripMenuItem();
			this.columnListSeparatorMenuItem = new ToolStripSeparator();
			this.columnListSelectAllStripMenuItem = new WinForms.Common.Controls.ListViewSelectAllStripMenuItem();
			this.customizeSettingsCheckBox = new CheckBox();
			this.directorySearchCheckBox = new CheckBox();
			this.directorySearchComboBox = new ColumnComboBox(this.directorySearchCheckBox);
			this.browsingCheckBox = new CheckBox();
			this.browsingComboBox = new ColumnComboBox(this.browsingCheckBox);
			this.addButton = new Button();
			this.deleteButton = new Button();
			this.moveDownButton = new Button();
			this.moveUpButton = new Button();
			this.reportsCheckBox = new CheckBox();
			this.reportsComboBox = new ColumnComboBox(this.reportsCheckBox);
			this.businessUnitsCheckBox = new CheckBox();
			this.businessUnitsComboBox = new ColumnComboBox(this.businessUnitsCheckBox);
			this.favoritesCheckBox = new CheckBox();
			this.favoritesComboBox = new ColumnComboBox(this.favoritesCheckBox);
			this.basketCheckBox = new CheckBox();
			this.basketComboBox = new ColumnComboBox(this.basketCheckBox);
			this.selectingCheckBox = new CheckBox();
			this.selectingComboBox = new ColumnComboBox(this.selectingCheckBox);
			this.myTeamCheckBox = new CheckBox();
			this.myTeamComboBox = new ColumnComboBox(this.myTeamCheckBox);
			this.myDepartmentCheckBox = new CheckBox();
			this.myDepartmentComboBox = new ColumnComboBox(this.myDepartmentCheckBox);
			this.myManagedObjectsCheckBox = new CheckBox();
			this.myManagedObjectsComboBox = new ColumnComboBox(this.myManagedObjectsCheckBox);
			this.separatorLabel = new Label();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.applyButton = new Button();
			this.resetToDefaultsButton = new Button();
			this.columnListContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.AutoSize = true;
			this.titleLabel.Location = new System.Drawing.Point(13, 9);
			this.titleLabel.Name = "propertyNameLabel";
			this.titleLabel.Size = new System.Drawing.Size(35, 13);
			this.titleLabel.TabIndex = 0;
			this.titleLabel.Text = resources.GetString("titleLabel.Text");
			// 
			// availableColumnsLabel
			// 
			this.availableColumnsLabel.AutoSize = true;
			this.availableColumnsLabel.Font = new System.Drawing.Font(this.availableColumnsLabel.Font, System.Drawing.FontStyle.Bold);
			this.availableColumnsLabel.Location = new System.Drawing.Point(12, 34);
			this.availableColumnsLabel.Name = "availableColumnsLabel";
			this.availableColumnsLabel.Size = new System.Drawing.Size(35, 13);
			this.availableColumnsLabel.TabIndex = 1;
			this.availableColumnsLabel.Text = resources.GetString("availableColumnsLabel.Text");
			// 
			// displayByDefaultLabel
			// 
			this.displayByDefaultLabel.Font = new System.Drawing.Font(this.displayByDefaultLabel.Font, System.Drawing.FontStyle.Bold);
			this.displayByDefaultLabel.Location = new System.Drawing.Point(146, 34);
			this.displayByDefaultLabel.Name = "displayByDefaultLabel";
			this.displayByDefaultLabel.Size = new System.Drawing.Size(139, 13);
			this.displayByDefaultLabel.TabIndex = 2;
			this.displayByDefaultLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.displayByDefaultLabel.Text = resources.GetString("displayByDefaultLabel.Text");
			// 
			// columnListView
			// 
			this.columnListView.ContextMenuStrip = this.columnListContextMenuStrip;
			this.columnListView.FullRowSelect = true;
			this.columnListView.HeaderStyle = ColumnHeaderStyle.None;
			this.columnListView.HideSelection = false;
			this.columnListView.Location = new System.Drawing.Point(13, 53);
			this.columnListView.Name = "columnListView";
			this.columnListView.Size = new System.Drawing.Size(286, 379);
			this.columnListView.TabIndex = 3;
			this.columnListView.View = View.Details;
			this.columnListView.UseCompatibleStateImageBehavior = false;
			this.columnListView.Columns.Add("", 3 * this.columnListView.Width / 5);
			this.columnListView.AddColumn("", 2 * this.columnListView.Width / 5 - SystemInformation.VerticalScrollBarWidth - 4, HorizontalAlignment.Center, true);
			this.columnListView.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.columnListView_ItemSelectionChanged);
			this.columnListView.SelectedIndexChanged += new EventHandler(this.columnListView_SelectedIndexChanged);
			// 
			// columnListContextMenuStrip
			// 
			this.columnListContextMenuStrip.Items.AddRange(new ToolStripItem[] {
				this.columnListCopyStripMenuItem,
				this.columnListToggleStripMenuItem,
				this.columnListSeparatorMenuItem,
				this.columnListSelectAllStripMenuItem});
			this.columnListContextMenuStrip.Name = "columnListContextMenuStrip";
			this.columnListContextMenuStrip.Opening += new CancelEventHandler(this.columnListContextMenuStrip_Opening);
			// 
			// columnListToggleStripMenuItem
			// 
			this.columnListToggleStripMenuItem.ColumnIndex = 1;
			// 
			// addButton
			// 
			this.addButton.Location = (System.Drawing.Point)resources.GetObject("addButton.Location");
			this.addButton.Name = "addButton";
			this.addButton.Size = (System.Drawing.Size)resources.GetObject("addButton.Size");
			this.addButton.TabIndex = 4;
			this.addButton.Text = Strings.Add;
			this.addButton.UseVisualStyleBackColor = true;
			this.addButton.Click += new EventHandler(this.addButton_Click);
			// 
			// deleteButton
			// 
			this.deleteButton.Location = (System.Drawing.Point)resources.GetObject("deleteButton.Location");
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Size = (System.Drawing.Size)resources.GetObject("deleteButton.Size");
			this.deleteButton.TabIndex = 5;
			this.deleteButton.Text = Strings.Delete;
			this.deleteButton.UseVisualStyleBackColor = true;
			this.deleteButton.Click += new EventHandler(this.deleteButton_Click);
			// 
			// moveDownButton
			// 
			this.moveDownButton.Location = (System.Drawing.Point)resources.GetObject("moveDownButton.Location");
			this.moveDownButton.Name = "moveDownButton";
			this.moveDownButton.Size = (System.Drawing.Size)resources.GetObject("moveDownButton.Size");
			this.moveDownButton.TabIndex = 5;
			this.moveDownButton.Text = "_";
			this.moveDownButton.UseVisualStyleBackColor = true;
			this.moveDownButton.Click += new EventHandler(this.moveDownButton_Click);
			// 
			// moveUpButton
			// 
			this.moveUpButton.Location = (System.Drawing.Point)resources.GetObject("moveUpButton.Location");
			this.moveUpButton.Name = "moveUpButton";
			this.moveUpButton.Size = (System.Drawing.Size)resources.GetObject("moveUpButton.Size");
			this.moveUpButton.TabIndex = 5;
			this.moveUpButton.Text = "^";
			this.moveUpButton.UseVisualStyleBackColor = true;
			this.moveUpButton.Click += new EventHandler(this.moveUpButton_Click);
			// 
			// customizeSettingsCheckBox
			// 
			this.customizeSettingsCheckBox.AutoSize = true;
			this.customizeSettingsCheckBox.Font = new System.Drawing.Font(this.customizeSettingsCheckBox.Font, System.Drawing.FontStyle.Bold);
			this.customizeSettingsCheckBox.Location = new System.Drawing.Point(307, 33);
			this.customizeSettingsCheckBox.Name = "customizeSettingsCheckBox";
			this.customizeSettingsCheckBox.Size = new System.Drawing.Size(80, 17);
			this.customizeSettingsCheckBox.TabIndex = 6;
			this.customizeSettingsCheckBox.Text = resources.GetString("customizeSettingsCheckBox.Text");
			this.customizeSettingsCheckBox.UseVisualStyleBackColor = true;
			this.customizeSettingsCheckBox.CheckedChanged += new EventHandler(this.updateControlsEvent);
			// 
			// directorySearchCheckBox
			// 
			this.directorySearchCheckBox.AutoSize = true;
			this.directorySearchCheckBox.Location = new System.Drawing.Point(324, 63);
			this.directorySearchCheckBox.Name = "directorySearchCheckBox";
			this.directorySearchCheckBox.Size = new System.Drawing.Size(80, 17);
			this.directorySearchCheckBox.TabIndex = 7;
			this.directorySearchCheckBox.Text = resources.GetString("directorySearchCheckBox.Text");
			this.directorySearchCheckBox.UseVisualStyleBackColor = true;
			this.directorySearchCheckBox.CheckedChanged += new EventHandler(this.columnCheckBox_CheckedChanged);
			// 
			// directorySearchComboBox
			// 
			this.directorySearchComboBox.FormattingEnabled = true;
			this.directorySearchComboBox.Location = (System.Drawing.Point)resources.GetObject("directorySearchComboBox.Location");
			this.directorySearchComboBox.Name = "directorySearchComboBox";
			this.directorySearchComboBox.Size = (System.Drawing.Size)resources.GetObject("columnComboBox.Size");
			this.directorySearchComboBox.TabIndex = 8;
			// 
			// browsingCheckBox
			// 
			this.browsingCheckBox.AutoSize = true;
			this.browsingCheckBox.Location = new System.Drawing.Point(324, 102);
			this.browsingCheckBox.Name = "browsingCheckBox";
			this.browsingCheckBox.Size = new System.Drawing.Size(80, 17);
			this.browsingCheckBox.TabIndex = 9;
			this.browsingCheckBox.Text = resources.GetString("browsingCheckBox.Text");
			this.browsingCheckBox.UseVisualStyleBackColor = true;
			this.browsingCheckBox.CheckedChanged += new EventHandler(this.columnCheckBox_CheckedChanged);
			// 
			// browsingComboBox
			// 
			this.browsingComboBox.FormattingEnabled = true;
			this.browsingComboBox.Location = (System.Drawing.Point)resources.GetObject("browsingComboBox.Location");
			this.browsingComboBox.Name = "browsingComboBox";
			this.browsingComboBox.Size = (System.Drawing.Size)resources.GetObject("columnComboBox.Size");
			this.browsingComboBox.TabIndex = 10;
			// 
			// reportsCheckBox
			// 
			this.reportsCheckBox.AutoSize = true;
			this.reportsCheckBox.Location = new System.Drawing.Point(324, 141);
			this.reportsCheckBox.Name = "reportsCheckBox";
			this.reportsCheckBox.Size = new System.Drawing.Size(80, 17);
			this.reportsCheckBox.TabIndex = 11;
			this.reportsCheckBox.Text = resources.GetString("reportsCheckBox.Text");
			this.reportsCheckBox.UseVisualStyleBackColor = true;
			this.reportsCheckBox.CheckedChanged += new EventHandler(this.columnCheckBox_CheckedChanged);
			// 
			// reportsComboBox
			// 
			this.reportsComboBox.FormattingEnabled = true;
			this.reportsComboBox.Location = (System.Drawing.Point)resources.GetObject("reportsComboBox.Location");
			this.reportsComboBox.Name = "reportsComboBox";
			this.reportsComboBox.Size = (System.Drawing.Size)resources.GetObject("columnComboBox.Size");
			this.reportsComboBox.TabIndex = 12;
			// 
			// businessUnitsCheckBox
			// 
			this.businessUnitsCheckBox.AutoSize = true;
			this.businessUnitsCheckBox.Location = new System.Drawing.Point(324, 180);
			this.businessUnitsCheckBox.Name = "businessUnitsCheckBox";
			this.businessUnitsCheckBox.Size = new System.Drawing.Size(80, 17);
			this.businessUnitsCheckBox.TabIndex = 13;
			this.businessUnitsCheckBox.Text = resources.GetString("businessUnitsCheckBox.Text");
			this.businessUnitsCheckBox.UseVisualStyleBackColor = true;
			this.businessUnitsCheckBox.CheckedChanged += new EventHandler(this.columnCheckBox_CheckedChanged);
			// 
			// businessUnitsComboBox
			// 
			this.businessUnitsComboBox.FormattingEnabled = true;
			this.businessUnitsComboBox.Location = (System.Drawing.Point)resources.GetObject("businessUnitsComboBox.Location");
			this.businessUnitsComboBox.Name = "businessUnitsComboBox";
			this.businessUnitsComboBox.Size = (System.Drawing.Size)resources.GetObject("columnComboBox.Size");
			this.businessUnitsComboBox.TabIndex = 14;
			// 
			// favoritesCheckBox
			// 
			this.favoritesCheckBox.AutoSize = true;
			this.favoritesCheckBox.Location = new System.Drawing.Point(324, 219);
			this.favoritesCheckBox.Name = "favoritesCheckBox";
			this.favoritesCheckBox.Size = new System.Drawing.Size(80, 17);
			this.favoritesCheckBox.TabIndex = 15;
			this.favoritesCheckBox.Text = resources.GetString("favoritesCheckBox.Text");
			this.favoritesCheckBox.UseVisualStyleBackColor = true;
			this.favoritesCheckBox.CheckedChanged += new EventHandler(this.columnCheckBox_CheckedChanged);
			// 
			// favoritesComboBox
			// 
			this.favoritesComboBox.FormattingEnabled = true;
			this.favoritesComboBox.Location = (System.Drawing.Point)resources.GetObject("favoritesComboBox.Location");
			this.favoritesComboBox.Name = "favoritesComboBox";
			this.favoritesComboBox.Size = (System.Drawing.Size)resources.GetObject("columnComboBox.Size");
			this.favoritesComboBox.TabIndex = 16;
			// 
			// basketCheckBox
			// 
			this.basketCheckBox.AutoSize = true;
			this.basketCheckBox.Location = new System.Drawing.Point(324, 258);
			this.basketCheckBox.Name = "basketCheckBox";
			this.basketCheckBox.Size = new System.Drawing.Size(80, 17);
			this.basketCheckBox.TabIndex = 17;
			this.basketCheckBox.Text = resources.GetString("basketCheckBox.Text");
			this.basketCheckBox.UseVisualStyleBackColor = true;
			this.basketCheckBox.CheckedChanged += new EventHandler(this.columnCheckBox_CheckedChanged);
			// 
			// basketComboBox
			// 
			this.basketComboBox.FormattingEnabled = true;
			this.basketComboBox.Location = (System.Drawing.Point)resources.GetObject("basketComboBox.Location");
			this.basketComboBox.Name = "basketComboBox";
			this.basketComboBox.Size = (System.Drawing.Size)resources.GetObject("columnComboBox.Size");
			this.basketComboBox.TabIndex = 18;
			// 
			// selectingCheckBox
			// 
			this.selectingCheckBox.AutoSize = true;
			this.selectingCheckBox.Location = new System.Drawing.Point(324, 297);
			this.selectingCheckBox.Name = "selectingCheckBox";
			this.selectingCheckBox.Size = new System.Drawing.Size(80, 17);
			this.selectingCheckBox.TabIndex = 19;
			this.selectingCheckBox.Text = resources.GetString("selectingCheckBox.Text");
			this.selectingCheckBox.UseVisualStyleBackColor = true;
			this.selectingCheckBox.CheckedChanged += new EventHandler(this.columnCheckBox_CheckedChanged);
			// 
			// selectingComboBox
			// 
			this.selectingComboBox.FormattingEnabled = true;
			this.selectingComboBox.Location = (System.Drawing.Point)resources.GetObject("selectingComboBox.Location");
			this.selectingComboBox.Name = "selectingComboBox";
			this.selectingComboBox.Size = (System.Drawing.Size)resources.GetObject("columnComboBox.Size");
			this.selectingComboBox.TabIndex = 20;
			// 
			// myTeamCheckBox
			// 
			this.myTeamCheckBox.AutoSize = true;
			this.myTeamCheckBox.Location = new System.Drawing.Point(324, 336);
			this.myTeamCheckBox.Name = "myTeamCheckBox";
			this.myTeamCheckBox.Size = new System.Drawing.Size(80, 17);
			this.myTeamCheckBox.TabIndex = 21;
			this.myTeamCheckBox.Text = resources.GetString("myTeamCheckBox.Text");
			this.myTeamCheckBox.UseVisualStyleBackColor = true;
			this.myTeamCheckBox.CheckedChanged += new EventHandler(this.columnCheckBox_CheckedChanged);
			// 
			// myTeamComboBox
			// 
			this.myTeamComboBox.FormattingEnabled = true;
			this.myTeamComboBox.Location = (System.Drawing.Point)resources.GetObject("myTeamComboBox.Location");
			this.myTeamComboBox.Name = "myTeamComboBox";
			this.myTeamComboBox.Size = (System.Drawing.Size)resources.GetObject("columnComboBox.Size");
			this.myTeamComboBox.TabIndex = 22;
			// 
			// myDepartmentCheckBox
			// 
			this.myDepartmentCheckBox.AutoSize = true;
			this.myDepartmentCheckBox.Location = new System.Drawing.Point(324, 375);
			this.myDepartmentCheckBox.Name = "myDepartmentCheckBox";
			this.myDepartmentCheckBox.Size = new System.Drawing.Size(80, 17);
			this.myDepartmentCheckBox.TabIndex = 23;
			this.myDepartmentCheckBox.Text = resources.GetString("myDepartmentCheckBox.Text");
			this.myDepartmentCheckBox.UseVisualStyleBackColor = true;
			this.myDepartmentCheckBox.CheckedChanged += new EventHandler(this.columnCheckBox_CheckedChanged);
			// 
			// myDepartmentComboBox
			// 
			this.myDepartmentComboBox.FormattingEnabled = true;
			this.myDepartmentComboBox.Location = (System.Drawing.Point)resources.GetObject("myDepartmentComboBox.Location");
			this.myDepartmentComboBox.Name = "myDepartmentComboBox";
			this.myDepartmentComboBox.Size = (System.Drawing.Size)resources.GetObject("columnComboBox.Size");
			this.myDepartmentComboBox.TabIndex = 24;
			// 
			// myManagedObjectsCheckBox
			// 
			this.myManagedObjectsCheckBox.Location = new System.Drawing.Point(324, 407);
			this.myManagedObjectsCheckBox.Name = "myManagedObjectsCheckBox";
			this.myManagedObjectsCheckBox.Size = new System.Drawing.Size(123, 30);
			this.myManagedObjectsCheckBox.TabIndex = 25;
			this.myManagedObjectsCheckBox.Text = resources.GetString("myManagedObjectsCheckBox.Text");
			this.myManagedObjectsCheckBox.UseVisualStyleBackColor = true;
			this.myManagedObjectsCheckBox.CheckedChanged += new EventHandler(this.columnCheckBox_CheckedChanged);
			// 
			// myManagedObjectsComboBox
			// 
			this.myManagedObjectsComboBox.FormattingEnabled = true;
			this.myManagedObjectsComboBox.Location = (System.Drawing.Point)resources.GetObject("myManagedObjectsComboBox.Location");
			this.myManagedObjectsComboBox.Name = "myManagedObjectsComboBox";
			this.myManagedObjectsComboBox.Size = (System.Drawing.Size)resources.GetObject("columnComboBox.Size");
			this.myManagedObjectsComboBox.TabIndex = 26;
			// 
			// separatorLabel
			// 
			this.separatorLabel.BorderStyle = BorderStyle.Fixed3D;
			this.separatorLabel.Location = new System.Drawing.Point(3, 475);
			this.separatorLabel.Name = "separatorLabel";
			this.separatorLabel.Size = (System.Drawing.Size)resources.GetObject("separatorLabel.Size");
			this.separatorLabel.TabIndex = 27;
			// 
			// okButton
			// 
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = (System.Drawing.Point)resources.GetObject("okButton.Location");
			this.okButton.Name = "okButton";
			this.okButton.Size = (System.Drawing.Size)resources.GetObject("okButton.Size");
			this.okButton.TabIndex = 29;
			this.okButton.Text = Strings.Ok;
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = (System.Drawing.Point)resources.GetObject("cancelButton.Location");
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = (System.Drawing.Size)resources.GetObject("cancelButton.Size");
			this.cancelButton.TabIndex = 30;
			this.cancelButton.Text = Strings.Cancel;
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// applyButton
			// 
			this.applyButton.Location = (System.Drawing.Point)resources.GetObject("applyButton.Location");
			this.applyButton.Name = "applyButton";
			this.applyButton.Size = (System.Drawing.Size)resources.GetObject("applyButton.Size");
			this.applyButton.TabIndex = 31;
			this.applyButton.Text = Strings.Apply;
			this.applyButton.UseVisualStyleBackColor = true;
			// 
			// resetToDefaultsButton
			// 
			this.resetToDefaultsButton.Location = new System.Drawing.Point(13, 489);
			this.resetToDefaultsButton.Name = "resetToDefaultsButton";
			this.resetToDefaultsButton.Size = (System.Drawing.Size)resources.GetObject("resetToDefaultsButton.Size");
			this.resetToDefaultsButton.TabIndex = 28;
			this.resetToDefaultsButton.Text = Strings.ResetToDefaults;
			this.resetToDefaultsButton.UseVisualStyleBackColor = true;
			this.resetToDefaultsButton.Click += new EventHandler(this.resetToDefaultsButton_Click);
			// 
			// ConfigureColumnsDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = (System.Drawing.Size)resources.GetObject("configureColumnsDialog.Size");
			this.Controls.Add(this.resetToDefaultsButton);
			this.Controls.Add(this.applyButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.separatorLabel);
			this.Controls.Add(this.myManagedObjectsComboBox);
			this.Controls.Add(this.myManagedObjectsCheckBox);
			this.Controls.Add(this.myTeamComboBox);
			this.Controls.Add(this.myTeamCheckBox);
			this.Controls.Add(this.myDepartmentComboBox);
			this.Controls.Add(this.businessUnitsComboBox);
			this.Controls.Add(this.selectingComboBox);
			this.Controls.Add(this.myDepartmentCheckBox);
			this.Controls.Add(this.businessUnitsCheckBox);
			this.Controls.Add(this.selectingCheckBox);
			this.Controls.Add(this.reportsComboBox);
			this.Controls.Add(this.reportsCheckBox);
			this.Controls.Add(this.deleteButton);
			this.Controls.Add(this.moveDownButton);
			this.Controls.Add(this.moveUpButton);
			this.Controls.Add(this.basketComboBox);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.basketCheckBox);
			this.Controls.Add(this.browsingComboBox);
			this.Controls.Add(this.favoritesComboBox);
			this.Controls.Add(this.browsingCheckBox);
			this.Controls.Add(this.favoritesCheckBox);
			this.Controls.Add(this.directorySearchComboBox);
			this.Controls.Add(this.directorySearchCheckBox);
			this.Controls.Add(this.customizeSettingsCheckBox);
			this.Controls.Add(this.columnListView);
			this.Controls.Add(this.displayByDefaultLabel);
			this.Controls.Add(this.availableColumnsLabel);
			this.Controls.Add(this.titleLabel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigureColumnsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = resources.GetString("caption.Text");
			this.Load += new EventHandler(this.configureColumnsDialog_Load);
			this.columnListContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
