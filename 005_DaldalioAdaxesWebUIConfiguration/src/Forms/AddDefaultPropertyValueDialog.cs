/*
 * Edits one default value for a directory property: the caller passes a DialogData to SetData,
 * picks a property in the list, types its value into the composite editor and reads the result
 * back with GetDataFromControls. SetData must run before the form loads, because Load calls
 * UpdateEditor, which reads the data field. The isBusy flag is raised during InitializeComponent
 * and while SetData fills the list, so selection events and editor refreshes fired in between are
 * ignored. The editor is rebuilt once after filling, then again each time the chosen property
 * changes.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.EditPropertyValue;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Composite;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
internal partial class AddDefaultPropertyValueDialog : Form
{
	/// <summary>
	/// The dialog's own working data; name and value are edited here, and the result is returned by
	/// GetDataFromControls.
	/// </summary>
	private DialogData data;
	private IAdmServiceSchema serviceSchema;
	/// <summary>
	/// True while controls are filled in code; blocks the selection handler and UpdateEditor.
	/// </summary>
	private bool isBusy;

	public AddDefaultPropertyValueDialog()
	{
		isBusy = true;
		InitializeComponent();
		isBusy = false;
	}

	private void AddDefaultPropertyValueDialog_Load(object sender, EventArgs e)
	{
		InitializeControls();
		UpdateEditor();
	}

	private void showAllPropertiesCheckBox_Click(object sender, EventArgs e)
	{
		using (new WaitCursor())
		{
			propertyListView.ShowProperties(showAllPropertiesCheckBox.Checked);
			UpdateControls();
		}
	}

	private void propertyListView_SelectedIndexChanged(object sender, EventArgs e)
	{
		if (isBusy)
			return;

		// With no item selected, the name stays empty and the editor is rebuilt for no property.
		string previousPropertyName = data.SelectedPropertyName;
		data.SelectedPropertyName = string.Empty;
		data.SelectedPropertyValue = string.Empty;
		var selected = propertyListView.SelectedItems;
		if (selected.Count > 0)
		{
			data.SelectedPropertyName = selected[0].Name;
		}

		// Read the value after the new name is set; whatever was typed carries into the editor
		// only when the same property stays chosen.
		if (propertyEditor != null && data.SelectedPropertyName == previousPropertyName)
			data.SelectedPropertyValue = propertyEditor.GetData();

		UpdateEditor();
		UpdateControls();
	}

	private void okButton_Click(object sender, EventArgs e)
	{
		// The OK button's DialogResult is already applied when Click fires; setting None here
		// keeps the dialog open on an invalid value.
		if (propertyEditor.IsValid())
		{
			this.DialogResult = DialogResult.OK;
		}
		else
		{
			propertyEditor.ShowError();
			this.DialogResult = DialogResult.None;
		}
	}

	private void addExtraButton_Click(object sender, EventArgs e)
	{
		// An existing list entry is reused; a new one is added only if absent. Selecting it raises
		// SelectedIndexChanged, which rebuilds the editor.
		using (AddExtraPropertyDialog dlg = new AddExtraPropertyDialog(serviceSchema))
		{
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				string propertyName = dlg.PropertyName;
				var item = propertyListView.FindProperty(propertyName);
				if (item == null)
					item = propertyListView.AddProperty(propertyName);
				item.Selected = true;
				propertyListView.EnsureVisible(item.Index);
			}
		}
	}

	private void InitializeControls()
	{
		UpdateControls();
	}

	private void UpdateControls()
	{
		// Show-all needs the schema, so it stays disabled when the service could not be reached.
		showAllPropertiesCheckBox.Enabled = (serviceSchema != null);
		okButton.Enabled = (propertyListView.SelectedItems.Count > 0);
	}

	internal void SetData(DialogData dataArg)
	{
		if (dataArg == null)
			return;

		// Stores DialogData.GetCopy's result rather than dataArg itself; the initial property name
		// and value become the current selection.
		this.data = DialogData.GetCopy(dataArg);
		this.data.SelectedPropertyName = this.data.PropertyName;
		this.data.SelectedPropertyValue = this.data.PropertyValue;
		if (!string.IsNullOrEmpty(this.data.DialogCaption))
			this.Text = this.data.DialogCaption;

		// From here until the flag is cleared, list changes must not reset the selection data or
		// rebuild the editor.
		isBusy = true;

		// Initialize property list
		IAdmService service = WebInterfaceConfigurationManager.Instance.GetService(this.data.ConfigType);
		this.serviceSchema = service.GetSchemaOrDefault();

		// A missing schema only raises a warning; the list is still initialized with the null
		// schema.
		if (this.serviceSchema == null)
		{
			MessageBox.Show(Resources.Strings.PropertyList_ServiceUnavailableWarning,
							Text,
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning,
							MessageBoxDefaultButton.Button1,
							MainForm.CurrentCultureMessageBoxOptions);
		}

		this.propertyListView.SuspendLayout();
		// Paired with EndUpdate below so the list repaints once after filling.
		this.propertyListView.BeginUpdate();
		this.propertyListView.Initialize(this.serviceSchema);
		this.propertyListView.ObjectTypes = new string[] { this.data.ObjectType };

		if (this.data.ExcludeProperties != null)
		{
			propertyListView.ExcludeProperties.Clear();
			this.data.ExcludeProperties.Do(i => propertyListView.ExcludeProperties.Add(i));
		}

		this.propertyListView.ShowProperties(false);

		ListViewItem emptyItem = null;
		// A starting property not found among the shown items is added, so it can still be
		// selected.
		if (!string.IsNullOrEmpty(this.data.SelectedPropertyName))
		{
			emptyItem = this.propertyListView.FindProperty(this.data.SelectedPropertyName);
			if (emptyItem == null)
			{
				emptyItem = propertyListView.AddProperty(this.data.SelectedPropertyName);
			}
		}
		this.propertyListView.EndUpdate();
		this.propertyListView.ResumeLayout(false);
		if (emptyItem != null)
		{
			emptyItem.EnsureVisible();
			propertyListView.EnsureVisible(emptyItem.Index);
			// Selecting while isBusy is true keeps the handler from overwriting the starting
			// PropertyValue with the editor's current text.
			emptyItem.Selected = true;
		}

		isBusy = false;

		UpdateEditor();
	}

	internal DialogData GetDataFromControls()
	{
		if (propertyEditor == null)
			return null;

		// A null from the editor is stored as an empty string.
		this.data.SelectedPropertyValue = propertyEditor.GetData() ?? string.Empty;

		return this.data;
	}

	private void UpdateEditor()
	{
		if (isBusy)
			return;

		propertyEditor.ChangeEditor(data.ConfigType,
									data.ObjectType,
									data.SelectedPropertyName,
									data.SelectedPropertyValue);
	}

	private void AddDefaultPropertyValueDialog_Shown(object sender, EventArgs e)
	{
		var selected = propertyListView.SelectedItems;
		if (selected.Count > 0)
			this.propertyListView.EnsureVisible(selected[0].Index);

		if (this.propertyEditor != null)
		{
			this.ActiveControl = this.propertyEditor;
			this.propertyEditor.Select();
			// Moves keyboard focus into the editor so the value can be typed at once.
			this.propertyEditor.FocusMainControl();
		}
	}
}
}
