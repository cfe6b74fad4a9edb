/*
 * Shows a dialog where the user turns web interface operations on or off and, for each operation,
 * overrides where it appears: in eleven object grid views, per object type, and for some
 * operations in a dedicated parameters editor. The operations list drives the flow. Selecting an
 * item first writes the controls back into the settings object of the operation shown before,
 * which is kept in that item's Tag, and then reloads the controls from the newly selected one.
 * UpdateControls recomputes tab visibility, tab enablement, the grid tab and the "display in
 * other" column from the selection and check states. IsBusy suppresses the check-change handlers
 * while controls are filled from code.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using Daldalio.Adaxes.WinForms.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
	/// <summary>
	/// Edits the settings object passed to the constructor in place; the changes reach storage only
	/// through SaveSettings.
	/// </summary>
	internal class CustomizeOperationsDialog: ConfigurationSettingsBaseForm
	{
		/// <summary>
		/// Operation names are matched ordinally and without regard to case, so "ResetPassword" and
		/// "resetPassword" both match.
		/// </summary>
		private const StringComparison cmp = StringComparison.OrdinalIgnoreCase;
		
		/// <summary>
		/// The list items' Tags point at operation objects inside this object, so every save from
		/// the controls mutates it directly.
		/// </summary>
		private WebInterfaceOperationsSettings operationsSettings;
		private ComponentResourceManager resources;
		/// <summary>
		/// The editor shown on the parameters tab for the current operation, or null when that
		/// operation has none; it is replaced on every reload.
		/// </summary>
		private IOperationParametersEditor parametersEditor;
		/// <summary>
		/// SelectedIndexChanged fires after the selection has already moved, so this remembers
		/// whose settings the controls still display.
		/// </summary>
		private ListViewItem shownOperationItem;
#region Windows Forms generated code
		private IContainer components;
		private System.Windows.Forms.Label operationsLabel;
		private Label uncheckToHideLabel;
		private ListView operationsListView;
		private CheckBox customizeCheckBox;
		private Label selectOperationLabel;
		private TabControl tabs;
		private TabPage parametersEditorTabPage;
		private TabPage objectGridsTabPage;
		private OperationComboBox myManagedObjectsComboBox;
		private CheckBox myManagedObjectsCheckBox;
		private OperationComboBox myDepartmentComboBox;
		private CheckBox myDepartmentCheckBox;
		private OperationComboBox myTeamComboBox;
		private CheckBox myTeamCheckBox;
		private OperationComboBox basketComboBox;
		private CheckBox basketCheckBox;
		private OperationComboBox favoritesComboBox;
		private CheckBox favoritesCheckBox;
		private OperationComboBox memberOfSectionComboBox;
		private CheckBox memberOfSectionCheckBox;
		private OperationComboBox membersSectionComboBox;
		private CheckBox membersSectionCheckBox;
		private OperationComboBox businessUnitsComboBox;
		private CheckBox businessUnitsCheckBox;
		private OperationComboBox reportsComboBox;
		private CheckBox reportsCheckBox;
		private OperationComboBox browsingComboBox;
		private CheckBox browsingCheckBox;
		private OperationComboBox directorySearchComboBox;
		private CheckBox directorySearchCheckBox;
		private TabPage objectViewsTabPage;
		private ObjectTypeListView objectTypeListView;
		private ColumnHeader objectTypeColumnHeader;
		private ColumnHeader dontDisplayColumnHeader;
		private ColumnHeader displayInOtherColumnHeader;
		private ContextMenuStrip objectTypeListContextMenuStrip;
		private ListViewToggleStripMenuItem objectTypeListToggleDontDisplayMenuItem;
		private Daldalio.Adaxes.WinForms.Common.Controls.ListViewCopyStripMenuItem objectTypeListCopyStripMenuItem;
		private Daldalio.Adaxes.WinForms.Common.Controls.ListViewCopyStripMenuItem operationsListCopyStripMenuItem;
		private ListViewToggleStripMenuItem operationsListToggleStripMenuItem;
		private ListViewToggleStripMenuItem objectTypeListToggleDisplayInOtherMenuItem;
		private Label objectTypeLabel;
		private ContextMenuStrip operationsListContextMenuStrip;
		private Label separatorLabel;
		private Button okButton;
		private Button cancelButton;
		private Button applyButton;
		private Button resetToDefaultsButton;
		private Label objectTypeInformationLabel;
		private Daldalio.Adaxes.WinForms.Common.Controls.IconLabel objectTypeInformationIcon;
#endregion
		public CustomizeOperationsDialog(WebInterfaceOperationsSettings operationsSettings)
		{
			InitializeComponent();
			// Gives the tab control the list's height so both panes end at the same bottom edge.
			tabs.Height = operationsListView.Height;
			if (operationsListView.Columns.Count > 0)
				operationsListView.Columns[0].Width = -2;
			
			this.operationsSettings = operationsSettings;
			// Loads the settings before the Load event builds list items from
			// operationsSettings.Operations.
			operationsSettings.Load();
		}

		private void resetToDefaultsButton_Click(object sender, EventArgs e)
		{
			// Three buttons are offered, but only Yes proceeds; No and Cancel both leave the
			// settings untouched.
			DialogResult result = MessageBox.Show(Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.ResetSettingsConfirmation,
				Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning,
				MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);

			if (result == DialogResult.Yes)
			{
				// The message is logged only when every step of ResetToDefault returned true.
				if (ResetToDefault())
					ConfiguratorLogger.Log(MessageType.Information, resources.GetString("configurationSettingsResetMessage"));
			}

		}
		
		private void operationsListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The event also fires when the selection is cleared; then nothing happens and
			// shownOperationItem keeps the old item.
			if (operationsListView.SelectedItems.Count > 0)
			{
				// The controls still show the previously shown operation, so store them first.
				if (shownOperationItem != null && shownOperationItem != operationsListView.SelectedItems[0]
					&& shownOperationItem.ListView == operationsListView)
					SaveOperationSettings(shownOperationItem);
				// After LoadOperations clears the list, the old item no longer belongs to
				// operationsListView, and the ListView check above then skips saving into it.
				shownOperationItem = operationsListView.SelectedItems[0];
				UpdateData(false);
				UpdateControls();
			}
		}
		
		private void operationsListView_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			// While IsBusy is set, for example while LoadOperations adds pre-checked items, the
			// refresh is skipped. The enabled flag itself is written back only in
			// SaveOperationSettings.
			if (IsBusy) return;

			UpdateControls();
		}
		
		/// <summary>
		/// Shared CheckedChanged handler for the customize check box and all eleven grid view check
		/// boxes.
		/// </summary>
		private void updateControlsEvent(object sender, EventArgs e)
		{
			if (IsBusy) return;
			
			UpdateControls();
		}

		private void customizeOperationsDialog_Load(object sender, EventArgs e)
		{
			InitializeControls();
			UpdateControls();
			
			// The dialog still opens and stays usable when no service exists for this
			// configuration type; the user only gets a warning.
			if (WebInterfaceConfigurationManager.Instance.GetService(operationsSettings.ConfigurationType) == null)
				MessageBox.Show(resources.GetString("serviceUnavailableWarning"), Text,
					MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
					MainForm.CurrentCultureMessageBoxOptions);
		}

		/// <summary>
		/// Makes "Don't Display" (column 1) and "Display In Other" (column 2) exclusive. Each
		/// cell's Tag holds its check state as a bool.
		/// </summary>
		private void objectTypeListView_SubItemChecked(object sender, ListViewEx.SubItemCheckedEventArgs e)
		{
			// Rows built for plain overrides have only the object type and "Don't Display" cells,
			// so there is nothing to exclude.
			if (e.Item.SubItems.Count <= 2) return;

			// Acts only when a cell became checked; unchecking a cell leaves the other one as it
			// was.
			if (Convert.ToBoolean(e.SubItem.Tag))
			{
				int subItemIndex = e.Item.SubItems.IndexOf(e.SubItem);

				// Walks columns 1 and 2. For example, checking column 2 (subItemIndex 2) sets
				// column 1's Tag to false.
				for (int i= 1; i < 3; ++i)
				{
					if (i != subItemIndex)
					{
						e.Item.SubItems[i].Tag = false;
					}
				}
			}
		}

		/// <summary>
		/// The toggle item for column 2 is kept in the menu only while that column is shown, so its
		/// Ctrl+O shortcut cannot reach a missing cell.
		/// </summary>
		private void objectTypeListContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (objectTypeListView.Columns.Contains(displayInOtherColumnHeader))
			{
				if (!objectTypeListContextMenuStrip.Items.Contains(objectTypeListToggleDisplayInOtherMenuItem))
				{
					objectTypeListContextMenuStrip.Items.Add(objectTypeListToggleDisplayInOtherMenuItem);
				} 
			}
			else
			{
				if (objectTypeListContextMenuStrip.Items.Contains(objectTypeListToggleDisplayInOtherMenuItem))
				{
					objectTypeListContextMenuStrip.Items.Remove(objectTypeListToggleDisplayInOtherMenuItem);
				}
			}
		}

		protected override bool SaveSettings()
		{
			// A false result makes ResetToDefault stop before the default configuration is
			// reloaded.
			return WebInterfaceConfigurationManager.Instance.SaveConfigurationSettings(
				operationsSettings,
				null
			);
		}

		protected override void LoadSettings()
		{
            operationsSettings.Load();
		}

		/// <summary>
		/// true writes the controls into the selected operation, or only the enabled flags when
		/// nothing is selected; false refills the controls from the data.
		/// </summary>
		protected override void UpdateData(bool fromControls)
		{
			if (fromControls)
			{
				SaveOperationSettings(operationsListView.SelectedItems.Count > 0 ? operationsListView.SelectedItems[0] : null);
			}
			else
			{
				// CheckedChanged events raised while the controls are filled are ignored;
				// UpdateControls runs once after loading finishes.
				IsBusy = true;
				LoadOperationSettings();
				IsBusy = false;
				
				UpdateControls();
			}
		}

		protected override bool IsModified()
		{
			bool currentModifyState = operationsSettings.IsModified();

			return currentModifyState;
		}

		private void InitializeControls()
		{
			objectTypeListView.Initialize(operationsSettings.ConfigurationType);
			// The sorter is set before LoadOperations adds items, so the list follows
			// OperationListViewItemComparer's order.
			operationsListView.ListViewItemSorter = new OperationListViewItemComparer();
			
			LoadOperations();
		}
		
		/// <summary>
		/// Rebuilds the list from the settings, storing each operation object in its item's Tag and
		/// its Enabled flag as the item's check state.
		/// </summary>
		private void LoadOperations()
		{
			IsBusy = true;
			operationsListView.Items.Clear();
			foreach (WebInterfaceOperationSettings operation in
			         	operationsSettings.Operations)
			{
				var item = new ListViewItem(operation.DisplayName);
				item.Tag = operation;
				item.Checked = operation.Enabled;
				
				operationsListView.Items.Add(item);
			}
			
			// Selecting the first item raises SelectedIndexChanged, which loads that operation
			// into the controls.
			if (operationsListView.Items.Count > 0)
				operationsListView.Items[0].Selected = true;
			
			IsBusy = false;
			UpdateControls();
		}
		
		/// <summary>
		/// The parameters tab is rebuilt first, so the editor that LoadOperationParametersEditor
		/// fills belongs to this operation.
		/// </summary>
		private void LoadOperationSettings()
		{
			WebInterfaceOperationSettings operation = GetSelectedOperation();
			if (operation == null)
				return;
			
			UpdateParametersEditorTab();
			customizeCheckBox.Checked = operation.OverrideDefaultSettings;
			LoadOperationGridViewSettings(operation);
			LoadOperationObjectTypeSettings(operation);
			LoadOperationParametersEditor(operation);
		}

		/// <summary>
		/// Does nothing when the operation has no parameters, no editor exists, or the editor does
		/// not accept this operation.
		/// </summary>
		private void LoadOperationParametersEditor(WebInterfaceOperationSettings operation)
		{
			if (operation.Parameters == null)
				return;
			
			if (parametersEditor == null)
				return;
			
			if (!parametersEditor.CanEdit(operation))
				return;
			
			parametersEditor.SetData(operation);
		}
		
		private void LoadOperationGridViewSettings(WebInterfaceOperationSettings operation)
		{
			LoadOverrideSettings(operation, DirectoryGridViewUsage.BasketComponent, basketCheckBox, basketComboBox);
			LoadOverrideSettings(operation, DirectoryGridViewUsage.BrowseActiveDirectory, browsingCheckBox, browsingComboBox);
			LoadOverrideSettings(operation, DirectoryGridViewUsage.BusinessUnitViewer, businessUnitsCheckBox, businessUnitsComboBox);
			LoadOverrideSettings(operation, DirectoryGridViewUsage.FavoritesComponent, favoritesCheckBox, favoritesComboBox);
			LoadOverrideSettings(operation, DirectoryGridViewUsage.GroupMembersSection, membersSectionCheckBox, membersSectionComboBox);
			LoadOverrideSettings(operation, DirectoryGridViewUsage.MyDepartmentComponent, myDepartmentCheckBox, myDepartmentComboBox);
			LoadOverrideSettings(operation, DirectoryGridViewUsage.MyManagedObjectsComponent, myManagedObjectsCheckBox, myManagedObjectsComboBox);
			LoadOverrideSettings(operation, DirectoryGridViewUsage.MyTeamComponent, myTeamCheckBox, myTeamComboBox);
			LoadOverrideSettings(operation, DirectoryGridViewUsage.ParentGroupSection, memberOfSectionCheckBox, memberOfSectionComboBox);
			LoadOverrideSettings(operation, DirectoryGridViewUsage.ReportsComponent, reportsCheckBox, reportsComboBox);
			LoadOverrideSettings(operation, DirectoryGridViewUsage.SearchComponent, directorySearchCheckBox, directorySearchComboBox);
		}

		/// <summary>
		/// An entry for this usage means the override is on. The combo box shows DisplayInOther
		/// when that flag is set, otherwise DontDisplay, and DontDisplay is also the default when
		/// no entry exists. The entry's Enabled flag is not read here.
		/// </summary>
		private static void LoadOverrideSettings(WebInterfaceOperationSettings operation, DirectoryGridViewUsage usage,
			CheckBox checkBox, OperationComboBox comboBox)
		{
			WebInterfaceGridViewOperationOverrideSettings overrideSettings;

			if (operation.GridViewOverrides.TryGetValue(usage, out overrideSettings))
			{
				checkBox.Checked = true;
				comboBox.SelectedItem = overrideSettings.DisplayInOther ? OperationComboBox.DisplayInOther : OperationComboBox.DontDisplay;
			}
			else
			{
				checkBox.Checked = false;
				comboBox.SelectedItem = OperationComboBox.DontDisplay;
			}
		}

		private void LoadOperationObjectTypeSettings(WebInterfaceOperationSettings operation)
		{
			// The list is hidden and its updates suspended while all rows are rebuilt, then shown
			// again at the end.
			objectTypeListView.Visible = false;
			objectTypeListView.SuspendLayout();
			objectTypeListView.BeginUpdate();
			objectTypeListView.Items.Clear();
			foreach (WebInterfaceObjectTypeOperationOverrideSettings objectTypeOverride
				in operation.ObjectTypeOverrides.Values)
			{
				ListViewItem item = objectTypeListView.AddObjectTypeItem(objectTypeOverride.ObjectType);
				item.Tag = objectTypeOverride;

				// add dont display item
				var dontDisplaySubItem = new ListViewItem.ListViewSubItem();
				// "Don't Display" is checked exactly when the override is disabled.
				dontDisplaySubItem.Tag = !objectTypeOverride.Enabled;
				item.SubItems.Add(dontDisplaySubItem);

				// add display in other menu item
				var additionalOverride = objectTypeOverride as WebInterfaceObjectTypeAdditionalOperationOverrideSettings;
				// Only overrides of the additional type get a third cell; the other rows keep two
				// cells, which objectTypeListView_SubItemChecked and
				// SaveOperationObjectTypeSettings rely on.
				if (additionalOverride != null)
				{
					var displayInOtherSubItem = new ListViewItem.ListViewSubItem();
					displayInOtherSubItem.Tag = additionalOverride.DisplayInOther;
					item.SubItems.Add(displayInOtherSubItem);
				}
			}
			
			objectTypeListView.EndUpdate();
			objectTypeListView.ResumeLayout();
			objectTypeListView.PerformLayout();
			objectTypeListView.Visible = true;
		}

		/// <summary>
		/// Enabled flags are stored for every row, not only the given item, so check changes on
		/// rows that were never selected are kept too.
		/// </summary>
		private void SaveOperationSettings(ListViewItem item)
		{
			//save the enabled state for all operations
			foreach (ListViewItem operationItem in operationsListView.Items)
			{
				var operation = operationItem.Tag as WebInterfaceOperationSettings;
				if (operation != null)
					operation.Enabled = operationItem.Checked;
			}
			
			// A null item (nothing selected) stops here, after the enabled flags have been stored.
			if (item == null) return;
			
			WebInterfaceOperationSettings operationData = GetOperationFromItem(item);
			
			//save the override state
			operationData.OverrideDefaultSettings = customizeCheckBox.Checked;
			
			// The grid tab exists only for operations with HasGridView; for other operations their
			// GridViewOverrides are left unchanged.
			if (tabs.TabPages.Contains(objectGridsTabPage))
				SaveOperationGridViewSettings(operationData);

			// The object type rows were built from this operation's overrides in
			// LoadOperationObjectTypeSettings, so their Tags write straight into it.
			SaveOperationObjectTypeSettings();
			SaveFromOperationParametersEditor(operationData);
		}

		/// <summary>
		/// With customizing on, the editor writes its values. With it off, the default object is
		/// put in place while Parameters.Load runs, and then the original object reference is
		/// restored.
		/// </summary>
		private void SaveFromOperationParametersEditor(WebInterfaceOperationSettings operation)
		{
			if (operation.Parameters == null || operation.Parameters.ConfigurationObject == null)
				return;
			
			if (customizeCheckBox.Checked)
			{
				if (parametersEditor != null)
					parametersEditor.GetDataFromControl(operation);
			}
			else
			{
				OperationParametersBaseElement defaultData =
					(OperationParametersBaseElement)operation.Parameters.ConfigurationObject;
				operation.Parameters.ConfigurationObject = defaultData.GetDefault();
				operation.Parameters.Load();
				operation.Parameters.ConfigurationObject = defaultData;
			}
		}
		
		private void SaveOperationGridViewSettings(WebInterfaceOperationSettings operation)
		{
			SaveOverrideSettings(operation, DirectoryGridViewUsage.BasketComponent, basketCheckBox, basketComboBox);
			SaveOverrideSettings(operation, DirectoryGridViewUsage.BrowseActiveDirectory, browsingCheckBox, browsingComboBox);
			SaveOverrideSettings(operation, DirectoryGridViewUsage.BusinessUnitViewer, businessUnitsCheckBox, businessUnitsComboBox);
			SaveOverrideSettings(operation, DirectoryGridViewUsage.FavoritesComponent, favoritesCheckBox, favoritesComboBox);
			SaveOverrideSettings(operation, DirectoryGridViewUsage.GroupMembersSection, membersSectionCheckBox, membersSectionComboBox);
			SaveOverrideSettings(operation, DirectoryGridViewUsage.MyDepartmentComponent, myDepartmentCheckBox, myDepartmentComboBox);
			SaveOverrideSettings(operation, DirectoryGridViewUsage.MyManagedObjectsComponent, myManagedObjectsCheckBox, myManagedObjectsComboBox);
			SaveOverrideSettings(operation, DirectoryGridViewUsage.MyTeamComponent, myTeamCheckBox, myTeamComboBox);
			SaveOverrideSettings(operation, DirectoryGridViewUsage.ParentGroupSection, memberOfSectionCheckBox, memberOfSectionComboBox);
			SaveOverrideSettings(operation, DirectoryGridViewUsage.ReportsComponent, reportsCheckBox, reportsComboBox);
			SaveOverrideSettings(operation, DirectoryGridViewUsage.SearchComponent, directorySearchCheckBox, directorySearchComboBox);
		}
		
		/// <summary>
		/// When the box is checked, an override is reused or created and filled from the combo box.
		/// DontDisplay gives DisplayInOther false and Enabled false; DisplayInOther gives
		/// DisplayInOther true and Enabled true. When unchecked, the entry is removed, so a reload
		/// shows it unchecked again.
		/// </summary>
		private static void SaveOverrideSettings(WebInterfaceOperationSettings operation, DirectoryGridViewUsage usage,
			CheckBox checkBox, OperationComboBox comboBox)
		{
			if (checkBox.Checked)
			{
				WebInterfaceGridViewOperationOverrideSettings overrideSettings;
				if (!operation.GridViewOverrides.TryGetValue(usage, out overrideSettings))
				{
					overrideSettings = new WebInterfaceGridViewOperationOverrideSettings(operation.ConfigurationType);
					operation.GridViewOverrides[usage] = overrideSettings;
				}
				
				overrideSettings.Usage = usage;
				overrideSettings.DisplayInOther = (comboBox.SelectedItem == OperationComboBox.DisplayInOther);
				overrideSettings.Enabled = !(comboBox.SelectedItem == OperationComboBox.DontDisplay);
			}
			else
				operation.GridViewOverrides.Remove(usage);
		}

		private void SaveOperationObjectTypeSettings()
		{
			// Row has the form: Object Type | Don't Display | Display In Other
			// We always update "don't display" values and try to update "display in other" as well.

			foreach (ListViewItem item in objectTypeListView.Items)
			{
				var objectTypeOverride = item.Tag as WebInterfaceObjectTypeOperationOverrideSettings;
				if (objectTypeOverride == null)
					continue;

				// A true "Don't Display" Tag disables the override. Convert.ToBoolean(null) is
				// false, so a cell without a Tag leaves the override enabled.
				objectTypeOverride.Enabled = !Convert.ToBoolean(item.SubItems[1].Tag);

				var additionalOverride = objectTypeOverride as WebInterfaceObjectTypeAdditionalOperationOverrideSettings;
				if (additionalOverride != null)
				{
					// Index 2 exists only for rows of the additional type, because only those get
					// a third cell when loaded.
					additionalOverride.DisplayInOther = Convert.ToBoolean(item.SubItems[2].Tag);
				}
			}
		}

		// special logic is ahead.. so let's place this conditions into methods
		private static bool IsResetPasswordOperation(WebInterfaceOperationSettings op)
		{
			return op != null && "resetPassword".Equals(op.Name, cmp);
		}
		private static bool IsExchangeTasksOperationName(WebInterfaceOperationSettings op)
		{
			return op != null && "exchangeTasks".Equals(op.Name, cmp);
		}


		private void UpdateControls()
		{
			// Reset is offered only when a default configuration object exists.
			resetToDefaultsButton.Enabled = operationsSettings.DefaultConfigurationObject != null;

			bool selected = operationsListView.SelectedItems.Count > 0;
			tabs.Visible = selected;
			customizeCheckBox.Visible = selected;
			selectOperationLabel.Visible = !selected;
			
			// An unchecked (hidden) operation cannot be customized, even when it is selected.
			bool enabled = selected && operationsListView.SelectedItems[0].Checked;
			customizeCheckBox.Enabled = enabled;

			// For operations with HasGridView the grid tab is inserted back at index 0; for others
			// it is removed.
			if (CanBeShownInGridView())
			{
				// show grid views tab page
				if (tabs.TabPages.IndexOf(objectGridsTabPage) == -1)
				{
					tabs.SuspendLayout();
					tabs.TabPages.Insert(0, objectGridsTabPage);
					tabs.ResumeLayout(false);
				}
			}
			else
			{
				// remove grid views tab page
				if (tabs.TabPages.IndexOf(objectGridsTabPage) != -1)
				{
					tabs.SuspendLayout();
					tabs.TabPages.Remove(objectGridsTabPage);
					tabs.ResumeLayout(false);
				}
			}

			ShowDisplayInOtherColumn(CanBeShownInOtherMenu());

			// The tabs can be edited only when an operation is selected and checked and its
			// customize box is checked; otherwise they stay visible but disabled.
			bool tabsEnabled = enabled && customizeCheckBox.Checked && customizeCheckBox.Enabled;
			tabs.Enabled = tabsEnabled;
			objectGridsTabPage.Enabled = tabsEnabled;
			objectViewsTabPage.Enabled = tabsEnabled;
			parametersEditorTabPage.Enabled = tabsEnabled;
		}

		/// <summary>
		/// Replaces the parameters editor for the selected operation. The old editor control is
		/// disposed, then a new one is docked into the tab, or the tab is removed when the
		/// operation has no editor.
		/// </summary>
		private void UpdateParametersEditorTab()
		{
			WebInterfaceOperationSettings op = GetSelectedOperation();
			UpdateCustomizeCheckBox(op);

			ReleaseChangeHandlerToInputControls(parametersEditorTabPage);
			var oldPropertiesEditor = parametersEditor as UserControl;
			if (oldPropertiesEditor != null && !oldPropertiesEditor.IsDisposed)
				oldPropertiesEditor.Dispose();

			var userCtrl = TryCreatePropertiesEditor(op);
			if (userCtrl == null)
			{
				parametersEditorTabPage.Controls.Clear();
				parametersEditor = null;
				tabs.SuspendLayout();
				tabs.RemoveTab(parametersEditorTabPage);
				tabs.ResumeLayout(false);
				return;
			}

			tabs.SuspendLayout();
			parametersEditorTabPage.SuspendLayout();
			parametersEditorTabPage.Controls.Clear();
			userCtrl.Dock = DockStyle.Fill;
			parametersEditorTabPage.Controls.Add(userCtrl);

			parametersEditor = (IOperationParametersEditor)userCtrl;
			// Each new editor gets its own Changed handler so edits update the Apply button; the
			// previous editor has already been disposed.
			parametersEditor.Changed += // for Apply Button State
				(sender, args) => UpdateApplyButtonState();

			parametersEditorTabPage.Text = parametersEditor.TabTitle;
			// The parameters tab is appended after the grid and object view tabs.
			tabs.AppendTab(parametersEditorTabPage);

			parametersEditorTabPage.ResumeLayout();
			tabs.ResumeLayout();
		}

		/// <summary>
		/// Only the Exchange tasks and reset password operations have an editor; every other
		/// operation gets null.
		/// </summary>
		private UserControl TryCreatePropertiesEditor(WebInterfaceOperationSettings op)
		{
			if (IsExchangeTasksOperationName(op))
				return new ExchangeTasksTabPaneControl();

			if (IsResetPasswordOperation(op))
				return new Daldalio.Adaxes.Web.UI.Configuration.Controls.ResetPassword.OperationTabPane();

			return null;
		}

		/// <summary>
		/// Lays out the customize check box. Exchange tasks uses its own resource key and a box
		/// that spans the tab width above the tabs; other operations use the standard resources;
		/// with no operation the box stays hidden.
		/// </summary>
		private void UpdateCustomizeCheckBox(WebInterfaceOperationSettings operation)
		{
			customizeCheckBox.SuspendLayout();
			customizeCheckBox.Visible = false;
			SuspendLayout();

			if (operation == null)
			{
				resources.ApplyResources(customizeCheckBox, "customizeCheckBox");
				customizeCheckBox.Left = tabs.Left;
				customizeCheckBox.ResumeLayout(false);
				customizeCheckBox.Visible = false;
				ResumeLayout(false);
				PerformLayout();
				return;
			}

			if (IsExchangeTasksOperationName(operation))
			{
				// Small fix to make resources load correctly for Exchange Box
				SizeF tmp = this.AutoScaleDimensions;
				// AutoScaleDimensions is set to 6x13, the form's design value, while the resources
				// are applied, then restored.
				this.AutoScaleDimensions = new SizeF(6, 13);
				resources.ApplyResources(customizeCheckBox, "customizeExchangeTasksCheckBox");
				customizeCheckBox.Left = tabs.Left;
				customizeCheckBox.Width = tabs.Width;
				// With the tabs at top 48 (from InitializeComponent), the box runs from y=2 with
				// height 44 and ends at 46, 2 pixels above the tabs.
				customizeCheckBox.Height = tabs.Top - 4;
				customizeCheckBox.Top = 2;
				AutoScaleDimensions = tmp;

				customizeCheckBox.ResumeLayout(false);
				customizeCheckBox.Visible = true;
				ResumeLayout(false);
				PerformLayout();
				return;
			}

			// normal
			resources.ApplyResources(customizeCheckBox, "customizeCheckBox");
			customizeCheckBox.Left = tabs.Left;
			customizeCheckBox.ResumeLayout(false);
			customizeCheckBox.Visible = true;
			ResumeLayout(false);
			PerformLayout();
		}
		
		private WebInterfaceOperationSettings GetSelectedOperation()
		{
			ListView.SelectedListViewItemCollection selectedItems = operationsListView.SelectedItems;
			// MultiSelect is false, so at most one item is ever selected.
			if (operationsListView.SelectedItems.Count >= 1)
				return GetOperationFromItem(selectedItems[0]);
			else
				return null;
		}

		private static WebInterfaceOperationSettings GetOperationFromItem(ListViewItem item)
		{
			if (item == null)
				return null;

			return item.Tag as WebInterfaceOperationSettings;
		}

		/// <summary>
		/// Puts the default object in place and loads from it, restores the original object
		/// reference, saves, has the manager reload the default configuration, and rebuilds the
		/// list. The first step that returns false ends the method with false, and the list is then
		/// not rebuilt.
		/// </summary>
		private bool ResetToDefault()
		{
			object tmp = operationsSettings.ConfigurationObject;

			operationsSettings.ConfigurationObject = operationsSettings.DefaultConfigurationObject;
			operationsSettings.Load();

			operationsSettings.ConfigurationObject = tmp;
			if (!SaveSettings())
				return false;
			if (!WebInterfaceConfigurationManager.Instance.LoadDefaultConfiguration(operationsSettings.ConfigurationType))
				return false;

			LoadOperations();

			return true;
		}

		private bool CanBeShownInGridView()
		{
			if (operationsListView.SelectedItems.Count == 0)
				return false;

			var operation = operationsListView.SelectedItems[0].Tag as WebInterfaceOperationSettings;
			if (operation == null)
				return false;

			// A non-zero HasGridView bit means the operation can appear in grid views.
			return (operation.OperationType & OperationTypes.HasGridView) != 0;
		}

		private bool CanBeShownInOtherMenu()
		{
			if (operationsListView.SelectedItems.Count == 0)
				return false;

			var operation = operationsListView.SelectedItems[0].Tag as WebInterfaceOperationSettings;
			if (operation == null)
				return false;

			// context menu items shouldn't apear in other menu
			return (operation.OperationType & OperationTypes.ContextMenu) == 0;
		}

		/// <summary>
		/// The column is added or removed only when its presence changes, and the widths are reset
		/// each time.
		/// </summary>
		private void ShowDisplayInOtherColumn(bool show)
		{
			if (show)
			{
				if (!objectTypeListView.Columns.Contains(displayInOtherColumnHeader))
				{
					objectTypeListView.Columns.Add(displayInOtherColumnHeader);
					SetDefaultObjectTypeListViewColumnsWidth(true);
				}
			}
			else
			{
				if (objectTypeListView.Columns.Contains(displayInOtherColumnHeader))
				{
					objectTypeListView.Columns.Remove(displayInOtherColumnHeader);
					SetDefaultObjectTypeListViewColumnsWidth(false);
				}
			}
		}

		/// <summary>
		/// Integer percentages of the list width. For a width of 360, three columns give 144, 87
		/// and 126; two columns give 270 and 87.
		/// </summary>
		private void SetDefaultObjectTypeListViewColumnsWidth(bool showDisplayInOtherColumn)
		{
			if (showDisplayInOtherColumn)
			{
				objectTypeColumnHeader.Width = 40 * objectTypeListView.Width / 100;
				dontDisplayColumnHeader.Width = 25 * objectTypeListView.Width / 100 - 3;
				displayInOtherColumnHeader.Width = 35 * objectTypeListView.Width / 100;
				return;
			}

			objectTypeColumnHeader.Width = 75 * objectTypeListView.Width / 100;
			dontDisplayColumnHeader.Width = 25 * objectTypeListView.Width / 100 - 3;
		}

		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Releases the designer container; the parameters editor is a child of its tab page,
			// not of components.
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// Builds every control with all three tabs and the "Display In Other" column present.
        /// UpdateControls and UpdateParametersEditorTab later add or remove them per operation. The
        /// resources field created here is also used at run time.
        /// </summary>
        private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomizeOperationsDialog));
			this.operationsLabel = new System.Windows.Forms.Label();
			this.uncheckToHideLabel = new System.Windows.Forms.Label();
			this.operationsListView = new System.Windows.Forms.ListView();
			this.operationsListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
			this.operationsListCopyStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewCopyStripMenuItem();
			this.operationsListToggleStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewToggleStripMenuItem();
			this.selectOperationLabel = new System.Windows.Forms.Label();
			this.customizeCheckBox = new System.Windows.Forms.CheckBox();
			this.tabs = new System.Windows.Forms.TabControl();
			this.parametersEditorTabPage = new System.Windows.Forms.TabPage();
			this.objectGridsTabPage = new System.Windows.Forms.TabPage();
			this.myManagedObjectsComboBox = new OperationComboBox();
			this.myManagedObjectsCheckBox = new System.Windows.Forms.CheckBox();
			this.myDepartmentComboBox = new OperationComboBox();
			this.myDepartmentCheckBox = new System.Windows.Forms.CheckBox();
			this.myTeamComboBox = new OperationComboBox();
			this.myTeamCheckBox = new System.Windows.Forms.CheckBox();
			this.basketComboBox = new OperationComboBox();
			this.basketCheckBox = new System.Windows.Forms.CheckBox();
			this.favoritesComboBox = new OperationComboBox();
			this.favoritesCheckBox = new System.Windows.Forms.CheckBox();
			this.memberOfSectionComboBox = new OperationComboBox();
			this.memberOfSectionCheckBox = new System.Windows.Forms.CheckBox();
			this.membersSectionComboBox = new OperationComboBox();
			this.membersSectionCheckBox = new System.Windows.Forms.CheckBox();
			this.businessUnitsComboBox = new OperationComboBox();
			this.businessUnitsCheckBox = new System.Windows.Forms.CheckBox();
			this.reportsComboBox = new OperationComboBox();
			this.reportsCheckBox = new System.Windows.Forms.CheckBox();
			this.browsingComboBox = new OperationComboBox();
			this.browsingCheckBox = new System.Windows.Forms.CheckBox();
			this.directorySearchComboBox = new OperationComboBox();
			this.directorySearchCheckBox = new System.Windows.Forms.CheckBox();
			this.objectViewsTabPage = new System.Windows.Forms.TabPage();
			this.objectTypeInformationLabel = new System.Windows.Forms.Label();
			this.objectTypeInformationIcon = new Daldalio.Adaxes.WinForms.Common.Controls.IconLabel();
			this.objectTypeListView = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ObjectTypeListView();
			this.objectTypeListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
			this.objectTypeListCopyStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewCopyStripMenuItem();
			this.objectTypeListToggleDontDisplayMenuItem = new ListViewToggleStripMenuItem();
			this.objectTypeListToggleDisplayInOtherMenuItem = new ListViewToggleStripMenuItem();
			this.objectTypeLabel = new System.Windows.Forms.Label();
			this.separatorLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.applyButton = new System.Windows.Forms.Button();
			this.resetToDefaultsButton = new System.Windows.Forms.Button();
			this.tabs.SuspendLayout();
			this.parametersEditorTabPage.SuspendLayout();
			this.objectGridsTabPage.SuspendLayout();
			this.objectViewsTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// operationsLabel
			// 
			this.operationsLabel.AutoSize = true;
			this.operationsLabel.Font = new System.Drawing.Font(this.operationsLabel.Font, FontStyle.Bold);
			this.operationsLabel.Location = new System.Drawing.Point(13, 27);
			this.operationsLabel.Name = "operationsLabel";
			this.operationsLabel.Size = new System.Drawing.Size(72, 13);
			this.operationsLabel.TabIndex = 0;
			this.operationsLabel.Text = resources.GetString("operationsLabel.Text");
			// 
			// uncheckToHideLabel
			// 
			this.uncheckToHideLabel.AutoSize = true;
			this.uncheckToHideLabel.Location = new System.Drawing.Point(82, 27);
			this.uncheckToHideLabel.Name = "uncheckToHideLabel";
			this.uncheckToHideLabel.Size = new System.Drawing.Size(110, 13);
			this.uncheckToHideLabel.TabIndex = 1;
			this.uncheckToHideLabel.Text = resources.GetString("uncheckToHideLabel.Text");
			// 
			// operationsListView
			// 
			this.operationsListView.ContextMenuStrip = operationsListContextMenuStrip;
			this.operationsListView.CheckBoxes = true;
			this.operationsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.operationsListView.HideSelection = false;
			this.operationsListView.Location = new System.Drawing.Point(13, 48);
			this.operationsListView.MultiSelect = false;
			this.operationsListView.Name = "operationsListView";
			this.operationsListView.Size = new System.Drawing.Size(199, 432);
			this.operationsListView.TabIndex = 2;
			this.operationsListView.View = System.Windows.Forms.View.Details;			
			this.operationsListView.Columns.Add("", this.operationsListView.Width - SystemInformation.VerticalScrollBarWidth - 4);
			this.operationsListView.SelectedIndexChanged += new System.EventHandler(this.operationsListView_SelectedIndexChanged);
			this.operationsListView.ItemChecked += new ItemCheckedEventHandler(this.operationsListView_ItemChecked);
			this.operationsListView.UseCompatibleStateImageBehavior = false;
			// 
			// operationsListContextMenuStrip
			// 
			this.operationsListContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
						this.operationsListCopyStripMenuItem,
						this.operationsListToggleStripMenuItem});
			this.operationsListContextMenuStrip.Name = "objectsTreeContextMenuStrip";
			// 
			// customizeCheckBox
			// 
			this.customizeCheckBox.Name = "customizeCheckBox";			
			this.customizeCheckBox.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.customizeCheckBox.TabIndex = 3;
			this.customizeCheckBox.Text = resources.GetString("customizeCheckBox.Text");
			this.customizeCheckBox.UseVisualStyleBackColor = true;
			this.customizeCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);
			resources.ApplyResources(this.customizeCheckBox, "customizeCheckBox");
			// 
			// selectOperationLabel
			// 
			this.selectOperationLabel.Location = new System.Drawing.Point(225, 33);
			this.selectOperationLabel.Name = "operationsLabel";
			this.selectOperationLabel.Size = new System.Drawing.Size(398, 418);
			this.selectOperationLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.selectOperationLabel.Text = resources.GetString("selectOperationLabel.Text");
			// 
			// tabs
			// 
			this.tabs.Controls.Add(this.objectGridsTabPage);
			this.tabs.Controls.Add(this.objectViewsTabPage);
			this.tabs.Controls.Add(this.parametersEditorTabPage);			
			this.tabs.Location = new System.Drawing.Point(225, 48);
			this.tabs.Name = "tabs";
			this.tabs.SelectedIndex = 0;
			this.tabs.Size = (System.Drawing.Size)resources.GetObject("customizeTabControl.Size");
			this.tabs.TabIndex = 4;
			// 
			// parametersEditorTabPage
			// 
			this.parametersEditorTabPage.Location = new System.Drawing.Point(4, 22);
			this.parametersEditorTabPage.Name = "parametersEditorTabPage";
			this.parametersEditorTabPage.Padding = new Padding(3);
			this.parametersEditorTabPage.Size = new System.Drawing.Size(390, 417);
			this.parametersEditorTabPage.TabIndex = 0;
			this.parametersEditorTabPage.Text = resources.GetString("parametersEditorTabPage.Text");
			this.parametersEditorTabPage.UseVisualStyleBackColor = true;			
			// 
			// objectGridsTabPage
			// 
			this.objectGridsTabPage.Controls.Add(this.myManagedObjectsComboBox);
			this.objectGridsTabPage.Controls.Add(this.myManagedObjectsCheckBox);
			this.objectGridsTabPage.Controls.Add(this.myDepartmentComboBox);
			this.objectGridsTabPage.Controls.Add(this.myDepartmentCheckBox);
			this.objectGridsTabPage.Controls.Add(this.myTeamComboBox);
			this.objectGridsTabPage.Controls.Add(this.myTeamCheckBox);
			this.objectGridsTabPage.Controls.Add(this.basketComboBox);
			this.objectGridsTabPage.Controls.Add(this.basketCheckBox);
			this.objectGridsTabPage.Controls.Add(this.favoritesComboBox);
			this.objectGridsTabPage.Controls.Add(this.favoritesCheckBox);
			this.objectGridsTabPage.Controls.Add(this.memberOfSectionComboBox);
			this.objectGridsTabPage.Controls.Add(this.memberOfSectionCheckBox);
			this.objectGridsTabPage.Controls.Add(this.membersSectionComboBox);
			this.objectGridsTabPage.Controls.Add(this.membersSectionCheckBox);
			this.objectGridsTabPage.Controls.Add(this.businessUnitsComboBox);
			this.objectGridsTabPage.Controls.Add(this.businessUnitsCheckBox);
			this.objectGridsTabPage.Controls.Add(this.reportsComboBox);
			this.objectGridsTabPage.Controls.Add(this.reportsCheckBox);
			this.objectGridsTabPage.Controls.Add(this.browsingComboBox);
			this.objectGridsTabPage.Controls.Add(this.browsingCheckBox);
			this.objectGridsTabPage.Controls.Add(this.directorySearchComboBox);
			this.objectGridsTabPage.Controls.Add(this.directorySearchCheckBox);
			this.objectGridsTabPage.Location = new System.Drawing.Point(4, 22);
			this.objectGridsTabPage.Name = "objectGridsTabPage";
			this.objectGridsTabPage.Padding = new Padding(3);
			this.objectGridsTabPage.Size = new System.Drawing.Size(390, 417);
			this.objectGridsTabPage.TabIndex = 0;
			this.objectGridsTabPage.Text = resources.GetString("objectGridsTabPage.Text");
			this.objectGridsTabPage.UseVisualStyleBackColor = true;			
			// 
			// myManagedObjectsComboBox
			// 			
			this.myManagedObjectsComboBox.FormattingEnabled = true;
			this.myManagedObjectsComboBox.Location = (System.Drawing.Point)resources.GetObject("myManagedObjectsComboBox.Location");
			this.myManagedObjectsComboBox.Name = "myManagedObjectsComboBox";
			this.myManagedObjectsComboBox.Size = (System.Drawing.Size)resources.GetObject("myManagedObjectsComboBox.Size");
			this.myManagedObjectsComboBox.TabIndex = 19;			
			// 
			// myManagedObjectsCheckBox
			// 
			this.myManagedObjectsCheckBox.Location = new System.Drawing.Point(18, 366);
			this.myManagedObjectsCheckBox.Name = "myManagedObjectsCheckBox";
			this.myManagedObjectsCheckBox.Size = (System.Drawing.Size)resources.GetObject("myManagedObjectsCheckBox.Size");
			this.myManagedObjectsCheckBox.TabIndex = 18;
			this.myManagedObjectsCheckBox.Text = resources.GetString("myManagedObjectsCheckBox.Text");
			this.myManagedObjectsCheckBox.UseVisualStyleBackColor = true;
			this.myManagedObjectsCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);			
			// 
			// myDepartmentComboBox
			// 
			this.myDepartmentComboBox.FormattingEnabled = true;
			this.myDepartmentComboBox.Location = (System.Drawing.Point)resources.GetObject("myDepartmentComboBox.Location");
			this.myDepartmentComboBox.Name = "myDepartmentComboBox";
			this.myDepartmentComboBox.Size = (System.Drawing.Size)resources.GetObject("myDepartmentComboBox.Size");
			this.myDepartmentComboBox.TabIndex = 17;			
			// 
			// myDepartmentCheckBox
			// 
			this.myDepartmentCheckBox.AutoSize = true;
			this.myDepartmentCheckBox.Location = new System.Drawing.Point(18, 339);
			this.myDepartmentCheckBox.Name = "myDepartmentCheckBox";
			this.myDepartmentCheckBox.Size = (System.Drawing.Size)resources.GetObject("myDepartmentCheckBox.Size");
			this.myDepartmentCheckBox.TabIndex = 16;
			this.myDepartmentCheckBox.Text = resources.GetString("myDepartmentCheckBox.Text");
			this.myDepartmentCheckBox.UseVisualStyleBackColor = true;
			this.myDepartmentCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);			
			// 
			// myTeamComboBox
			// 
			this.myTeamComboBox.FormattingEnabled = true;
			this.myTeamComboBox.Location = (System.Drawing.Point)resources.GetObject("myTeamComboBox.Location");
			this.myTeamComboBox.Name = "myTeamComboBox";
			this.myTeamComboBox.Size = (System.Drawing.Size)resources.GetObject("myTeamComboBox.Size");
			this.myTeamComboBox.TabIndex = 15;			
			// 
			// myTeamCheckBox
			// 
			this.myTeamCheckBox.AutoSize = true;
			this.myTeamCheckBox.Location = new System.Drawing.Point(18, 303);
			this.myTeamCheckBox.Name = "myTeamCheckBox";
			this.myTeamCheckBox.Size = (System.Drawing.Size)resources.GetObject("myTeamCheckBox.Size");
			this.myTeamCheckBox.TabIndex = 14;
			this.myTeamCheckBox.Text = resources.GetString("myTeamCheckBox.Text");
			this.myTeamCheckBox.UseVisualStyleBackColor = true;
			this.myTeamCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);			
			// 
			// basketComboBox
			// 
			this.basketComboBox.FormattingEnabled = true;
			this.basketComboBox.Location = (System.Drawing.Point)resources.GetObject("basketComboBox.Location");
			this.basketComboBox.Name = "basketComboBox";
			this.basketComboBox.Size = (System.Drawing.Size)resources.GetObject("basketComboBox.Size");
			this.basketComboBox.TabIndex = 11;			
			// 
			// basketCheckBox
			// 
			this.basketCheckBox.AutoSize = true;
			this.basketCheckBox.Location = new System.Drawing.Point(18, 267);
			this.basketCheckBox.Name = "basketCheckBox";
			this.basketCheckBox.Size = (System.Drawing.Size)resources.GetObject("basketCheckBox.Size");
			this.basketCheckBox.TabIndex = 10;
			this.basketCheckBox.Text = resources.GetString("basketCheckBox.Text");
			this.basketCheckBox.UseVisualStyleBackColor = true;
			this.basketCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);			
			// 
			// favoritesComboBox
			// 
			this.favoritesComboBox.FormattingEnabled = true;
			this.favoritesComboBox.Location = (System.Drawing.Point)resources.GetObject("favoritesComboBox.Location");
			this.favoritesComboBox.Name = "favoritesComboBox";
			this.favoritesComboBox.Size = (System.Drawing.Size)resources.GetObject("favoritesComboBox.Size");
			this.favoritesComboBox.TabIndex = 9;			
			// 
			// favoritesCheckBox
			// 
			this.favoritesCheckBox.AutoSize = true;
			this.favoritesCheckBox.Location = new System.Drawing.Point(18, 231);
			this.favoritesCheckBox.Name = "favoritesCheckBox";
			this.favoritesCheckBox.Size = (System.Drawing.Size)resources.GetObject("favoritesCheckBox.Size");
			this.favoritesCheckBox.TabIndex = 8;
			this.favoritesCheckBox.Text = resources.GetString("favoritesCheckBox.Text");
			this.favoritesCheckBox.UseVisualStyleBackColor = true;
			this.favoritesCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);			
			// 
			// memberOfSectionComboBox
			// 
			this.memberOfSectionComboBox.FormattingEnabled = true;
			this.memberOfSectionComboBox.Location = (System.Drawing.Point)resources.GetObject("memberOfSectionComboBox.Location");
			this.memberOfSectionComboBox.Name = "memberOfSectionComboBox";
			this.memberOfSectionComboBox.Size = (System.Drawing.Size)resources.GetObject("memberOfSectionComboBox.Size");
			this.memberOfSectionComboBox.TabIndex = 7;			
			// 
			// memberOfSectionCheckBox
			// 
			this.memberOfSectionCheckBox.AutoSize = true;
			this.memberOfSectionCheckBox.Location = new System.Drawing.Point(18, 195);
			this.memberOfSectionCheckBox.Name = "memberOfSectionCheckBox";
			this.memberOfSectionCheckBox.Size = (System.Drawing.Size)resources.GetObject("memberOfSectionCheckBox.Size");
			this.memberOfSectionCheckBox.TabIndex = 6;
			this.memberOfSectionCheckBox.Text = resources.GetString("memberOfSectionCheckBox.Text");
			this.memberOfSectionCheckBox.UseVisualStyleBackColor = true;
			this.memberOfSectionCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);			
			// 
			// membersSectionComboBox
			// 
			this.membersSectionComboBox.FormattingEnabled = true;
			this.membersSectionComboBox.Location = (System.Drawing.Point)resources.GetObject("membersSectionComboBox.Location");
			this.membersSectionComboBox.Name = "membersSectionComboBox";
			this.membersSectionComboBox.Size = (System.Drawing.Size)resources.GetObject("membersSectionComboBox.Size");
			this.membersSectionComboBox.TabIndex = 7;			
			// 
			// membersSectionCheckBox
			// 
			this.membersSectionCheckBox.AutoSize = true;
			this.membersSectionCheckBox.Location = new System.Drawing.Point(18, 159);
			this.membersSectionCheckBox.Name = "membersSectionCheckBox";
			this.membersSectionCheckBox.Size = (System.Drawing.Size)resources.GetObject("membersSectionCheckBox.Size");
			this.membersSectionCheckBox.TabIndex = 6;
			this.membersSectionCheckBox.Text = resources.GetString("membersSectionCheckBox.Text");
			this.membersSectionCheckBox.UseVisualStyleBackColor = true;
			this.membersSectionCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);			
			// 
			// businessUnitsComboBox
			// 
			this.businessUnitsComboBox.FormattingEnabled = true;
			this.businessUnitsComboBox.Location = (System.Drawing.Point)resources.GetObject("businessUnitsComboBox.Location");
			this.businessUnitsComboBox.Name = "businessUnitsComboBox";
			this.businessUnitsComboBox.Size = (System.Drawing.Size)resources.GetObject("businessUnitsComboBox.Size");
			this.businessUnitsComboBox.TabIndex = 7;			
			// 
			// businessUnitsCheckBox
			// 
			this.businessUnitsCheckBox.AutoSize = true;
			this.businessUnitsCheckBox.Location = new System.Drawing.Point(18, 123);
			this.businessUnitsCheckBox.Name = "businessUnitsCheckBox";
			this.businessUnitsCheckBox.Size = (System.Drawing.Size)resources.GetObject("businessUnitsCheckBox.Size");
			this.businessUnitsCheckBox.TabIndex = 6;
			this.businessUnitsCheckBox.Text = resources.GetString("businessUnitsCheckBox.Text");
			this.businessUnitsCheckBox.UseVisualStyleBackColor = true;
			businessUnitsCheckBox.CheckedChanged += new System.EventHandler(updateControlsEvent);			
			// 
			// reportsComboBox
			// 
			this.reportsComboBox.FormattingEnabled = true;
			this.reportsComboBox.Location = (System.Drawing.Point)resources.GetObject("reportsComboBox.Location");
			this.reportsComboBox.Name = "reportsComboBox";
			this.reportsComboBox.Size = (System.Drawing.Size)resources.GetObject("reportsComboBox.Size");
			this.reportsComboBox.TabIndex = 5;			
			// 
			// reportsCheckBox
			// 
			this.reportsCheckBox.AutoSize = true;
			this.reportsCheckBox.Location = new System.Drawing.Point(18, 87);
			this.reportsCheckBox.Name = "reportsCheckBox";
			this.reportsCheckBox.Size = (System.Drawing.Size)resources.GetObject("reportsCheckBox.Size");
			this.reportsCheckBox.TabIndex = 4;
			this.reportsCheckBox.Text = resources.GetString("reportsCheckBox.Text");
			this.reportsCheckBox.UseVisualStyleBackColor = true;
			this.reportsCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);			
			// 
			// browsingComboBox
			// 
			this.browsingComboBox.FormattingEnabled = true;
			this.browsingComboBox.Location = (System.Drawing.Point)resources.GetObject("browsingComboBox.Location");
			this.browsingComboBox.Name = "browsingComboBox";
			this.browsingComboBox.Size = (System.Drawing.Size)resources.GetObject("browsingComboBox.Size");
			this.browsingComboBox.TabIndex = 3;			
			// 
			// browsingCheckBox
			// 
			this.browsingCheckBox.AutoSize = true;
			this.browsingCheckBox.Location = new System.Drawing.Point(18, 51);
			this.browsingCheckBox.Name = "browsingCheckBox";
			this.browsingCheckBox.Size = (System.Drawing.Size)resources.GetObject("browsingCheckBox.Size");
			this.browsingCheckBox.TabIndex = 2;
			this.browsingCheckBox.Text = resources.GetString("browsingCheckBox.Text");
			this.browsingCheckBox.UseVisualStyleBackColor = true;
			this.browsingCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);			
			// 
			// directorySearchComboBox
			// 
			this.directorySearchComboBox.FormattingEnabled = true;
			this.directorySearchComboBox.Location = (System.Drawing.Point)resources.GetObject("directorySearchComboBox.Location");
			this.directorySearchComboBox.Name = "directorySearchComboBox";
			this.directorySearchComboBox.Size = (System.Drawing.Size)resources.GetObject("directorySearchComboBox.Size");
			this.directorySearchComboBox.TabIndex = 1;			
			// 
			// directorySearchCheckBox
			// 
			this.directorySearchCheckBox.AutoSize = true;
			this.directorySearchCheckBox.Location = new System.Drawing.Point(18, 17);
			this.directorySearchCheckBox.Name = "directorySearchCheckBox";
			this.directorySearchCheckBox.Size = (System.Drawing.Size)resources.GetObject("directorySearchCheckBox.Size");
			this.directorySearchCheckBox.TabIndex = 0;
			this.directorySearchCheckBox.Text = resources.GetString("directorySearchCheckBox.Text");
			this.directorySearchCheckBox.UseVisualStyleBackColor = true;
			this.directorySearchCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);			
			// 
			// objectViewsTabPage
			// 
			this.objectViewsTabPage.Controls.Add(this.objectTypeInformationLabel);
			this.objectViewsTabPage.Controls.Add(this.objectTypeInformationIcon);
			this.objectViewsTabPage.Controls.Add(this.objectTypeListView);
			this.objectViewsTabPage.Controls.Add(this.objectTypeLabel);
			this.objectViewsTabPage.Location = new System.Drawing.Point(4, 22);
			this.objectViewsTabPage.Name = "objectViewsTabPage";
			this.objectViewsTabPage.Padding = new Padding(3);
			this.objectViewsTabPage.Size = new System.Drawing.Size(390, 417);
			this.objectViewsTabPage.TabIndex = 1;
			this.objectViewsTabPage.Text = resources.GetString("objectViewsTabPage.Text");
			this.objectViewsTabPage.UseVisualStyleBackColor = true;			
			// 
			// objectTypeInformationLabel
			// 
			this.objectTypeInformationLabel.Location = new System.Drawing.Point(30, 360);
			this.objectTypeInformationLabel.Name = "objectTypeInformationLabel";
			this.objectTypeInformationLabel.Size = (System.Drawing.Size)resources.GetObject("objectTypeInformationLabel.Size");
			this.objectTypeInformationLabel.TabIndex = 3;
			this.objectTypeInformationLabel.Text = resources.GetString("objectTypeInformationLabel.Text");			
			// 
			// objectTypeInformationIcon
			// 
			this.objectTypeInformationIcon.Icon = Daldalio.Adaxes.WinForms.Common.Controls.IconLabel.IconType.Information;
			this.objectTypeInformationIcon.Location = new System.Drawing.Point(12, 359);
			this.objectTypeInformationIcon.Name = "objectTypeInformationIcon";			
			// 
			// objectTypeListView
			// 
			this.objectTypeListView.ContextMenuStrip = this.objectTypeListContextMenuStrip;
			this.objectTypeListView.FullRowSelect = true;
			this.objectTypeListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.objectTypeListView.Location = new System.Drawing.Point(10, 32);
			this.objectTypeListView.Name = "objectTypeListView";
			this.objectTypeListView.Size = (System.Drawing.Size)resources.GetObject("objectTypeListView.Size");
			this.objectTypeListView.TabIndex = 1;
			this.objectTypeListView.View = View.Details;
			this.objectTypeListView.UseCompatibleStateImageBehavior = false;			
			this.objectTypeColumnHeader = this.objectTypeListView.Columns.Add(resources.GetString("objectTypeListView.objectType"), 40 * objectTypeListView.Width / 100);
			this.dontDisplayColumnHeader = this.objectTypeListView.AddColumn(resources.GetString("objectTypeListView.dontDisplay"), 25 * objectTypeListView.Width / 100 - 3, HorizontalAlignment.Center, true);
			this.displayInOtherColumnHeader = objectTypeListView.AddColumn(resources.GetString("objectTypeListView.displayInOtherMenu"), 35 * objectTypeListView.Width / 100, HorizontalAlignment.Center, true);
			this.objectTypeListView.SubItemChecked += new SubItemCheckedEventHandler(objectTypeListView_SubItemChecked);
			// 
			// objectTypeListContextMenuStrip
			// 
			this.objectTypeListContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
						this.objectTypeListCopyStripMenuItem,
						this.objectTypeListToggleDontDisplayMenuItem,
						this.objectTypeListToggleDisplayInOtherMenuItem});
			this.objectTypeListContextMenuStrip.Name = "objectTypeListContextMenuStrip";
			this.objectTypeListContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.objectTypeListContextMenuStrip_Opening);			
			// 
			// objectTypeListToggleDontDisplayMenuItem
			// 
			this.objectTypeListToggleDontDisplayMenuItem.ColumnIndex = 1;
			this.objectTypeListToggleDontDisplayMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D;
			this.objectTypeListToggleDontDisplayMenuItem.Text = resources.GetString("objectTypeListToggleDontDisplayMenuItem.Text");			
			// 
			// objectTypeListToggleDisplayInOtherMenuItem
			// 
			this.objectTypeListToggleDisplayInOtherMenuItem.ColumnIndex = 2;
			this.objectTypeListToggleDisplayInOtherMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O;
			this.objectTypeListToggleDisplayInOtherMenuItem.Text = resources.GetString("objectTypeListToggleDisplayInOtherMenuItem.Text");			
			// 
			// objectTypeLabel
			// 
			this.objectTypeLabel.AutoSize = true;
			this.objectTypeLabel.Location = new System.Drawing.Point(9, 11);
			this.objectTypeLabel.Name = "objectTypeLabel";
			this.objectTypeLabel.Size = new System.Drawing.Size(86, 13);
			this.objectTypeLabel.TabIndex = 0;
			this.objectTypeLabel.Text = resources.GetString("objectTypeLabel.Text");			
			// 
			// separatorLabel
			// 
			this.separatorLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.separatorLabel.Location = new System.Drawing.Point(2, 492);
			this.separatorLabel.Name = "separatorLabel";
			this.separatorLabel.Size = (System.Drawing.Size)resources.GetObject("separatorLabel.Size");
			this.separatorLabel.TabIndex = 5;			
			// 
			// resetToDefaultsButton
			// 
			this.resetToDefaultsButton.Location = (System.Drawing.Point)resources.GetObject("resetToDefaultsButton.Location");
			this.resetToDefaultsButton.Name = "resetToDefaultsButton";
			this.resetToDefaultsButton.Size = (System.Drawing.Size)resources.GetObject("resetToDefaultsButton.Size");
			this.resetToDefaultsButton.TabIndex = 6;
			this.resetToDefaultsButton.Text = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.ResetToDefaults;
			this.resetToDefaultsButton.UseVisualStyleBackColor = true;
			this.resetToDefaultsButton.Click += new System.EventHandler(this.resetToDefaultsButton_Click);			
			// 
			// okButton
			// 
			this.okButton.Location = (System.Drawing.Point)resources.GetObject("okButton.Location");
			this.okButton.Name = "okButton";
			this.okButton.Size = (System.Drawing.Size)resources.GetObject("okButton.Size");
			this.okButton.TabIndex = 7;
			this.okButton.Text = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Ok;
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = (System.Drawing.Point)resources.GetObject("cancelButton.Location");
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = (System.Drawing.Size)resources.GetObject("cancelButton.Size");
			this.cancelButton.TabIndex = 8;
			this.cancelButton.Text = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Cancel;
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// applyButton
			// 
			this.applyButton.Location = (System.Drawing.Point)resources.GetObject("applyButton.Location");
			this.applyButton.Name = "applyButton";
			this.applyButton.Size = (System.Drawing.Size)resources.GetObject("applyButton.Size");
			this.applyButton.TabIndex = 8;
			this.applyButton.Text = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Apply;
			this.applyButton.UseVisualStyleBackColor = true;
			// 
			// CustomizeOperationsDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = (System.Drawing.Size)resources.GetObject("CustomizeOperationsDialog.Size");
			this.Controls.Add(this.applyButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.resetToDefaultsButton);
			this.Controls.Add(this.separatorLabel);
			this.Controls.Add(this.selectOperationLabel);
			this.Controls.Add(this.tabs);
			this.Controls.Add(this.customizeCheckBox);
			this.Controls.Add(this.operationsListView);
			this.Controls.Add(this.uncheckToHideLabel);
			this.Controls.Add(this.operationsLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomizeOperationsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = resources.GetString("caption.Text");
			this.Load += new System.EventHandler(this.customizeOperationsDialog_Load);
			this.tabs.ResumeLayout(false);
			this.parametersEditorTabPage.ResumeLayout(false);
			this.objectGridsTabPage.ResumeLayout(false);
			this.objectViewsTabPage.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		
		/// <summary>
		/// A combo box holding two static items shared by all instances, so SelectedItem can be
		/// tested against DisplayInOther or DontDisplay by reference.
		/// </summary>
		private class OperationComboBox: ComboBox
		{
#region Static
			// Localized items
			public static ComboBoxItem DisplayInOther;
			public static ComboBoxItem DontDisplay;
#endregion
			public OperationComboBox()
			{
				InitializeStaticMembers();
				
				DropDownStyle = ComboBoxStyle.DropDownList;
				Items.Add(DontDisplay);
				Items.Add(DisplayInOther);
			}
			
			private static void InitializeStaticMembers()
			{
				// The localized items are created on the first construction only; every later
				// combo box adds the same two objects.
				if (DisplayInOther == null || DontDisplay == null)
				{
					ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomizeOperationsDialog));
					DisplayInOther = new ComboBoxItem("displayInOther", resources.GetString("displayInOther"));
					DontDisplay = new ComboBoxItem("dontDisplay", resources.GetString("dontDisplay"));
				}
			}
		}

		/// <summary>
		/// Puts non-default operations before default ones and orders each group by text without
		/// regard to case. For example, a non-default "Zeta" sorts before a default "Alpha".
		/// </summary>
		private class OperationListViewItemComparer: IComparer
		{
			public int Compare(object x, object y)
			{
				ListViewItem itemX = (ListViewItem)x;
				ListViewItem itemY = (ListViewItem)y;
				
				WebInterfaceOperationSettings operationX = GetOperationFromItem(itemX);
				WebInterfaceOperationSettings operationY = GetOperationFromItem(itemY);
				
				// A non-zero Default bit marks an operation as default.
				bool isDefaultX = (operationX.OperationType & OperationTypes.Default) != 0;
				bool isDefaultY = (operationY.OperationType & OperationTypes.Default) != 0;
				// When exactly one item is default, that item sorts last.
				if (isDefaultX ^ isDefaultY)
				{
					if (isDefaultX)
						return 1;
					else
						return -1;
				}
				
				return StringComparer.OrdinalIgnoreCase.Compare(itemX.Text, itemY.Text);
			}
		}
	}
}
