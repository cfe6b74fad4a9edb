/*
 * Dialog for picking one object type for the given configuration type. The list is filled in the
 * Load handler rather than the constructor. The check box reloads it with all types, and the extra
 * button adds a type chosen in AddExtraObjectTypeDialog and selects it. Every list or check-box
 * change runs UpdateControls, so OK is enabled only while an item is selected. The caller reads
 * ObjectType after DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
	using Daldalio.Adaxes.Interop.Adsi.Schema;
	using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs;
	using Daldalio.Adaxes.Web.UI.Configuration.Utils;
	using Daldalio.Adaxes.WinForms.Common.Utils;

	internal partial class AddObjectTypeDialog : Form
	{
		private readonly String configurationType;
		private readonly IAdmServiceSchema serviceSchema;

		public AddObjectTypeDialog(String configurationTypeArg, IAdmServiceSchema serviceSchemaArg)
		{
			InitializeComponent();

			if (objectTypeListView.Columns.Count > 0)
			{
				// A width of -2 asks the ListView to size the column to its header. For the only
				// column, that fills the remaining width.
				objectTypeListView.Columns[0].Width = -2;
			}

			configurationType = configurationTypeArg;
			serviceSchema = serviceSchemaArg;
		}

		private void addObjectTypeDialog_Load(Object sender, EventArgs e)
		{
			InitializeControls();
		}

		private void showAllObjectTypesCheckBox_Click(Object sender, EventArgs e)
		{
			// The wait cursor lasts only while the list reloads and the controls refresh, ending
			// when the using block disposes it.
			using (var waitCursor = new WaitCursor())
			{
				objectTypeListView.ShowObjectTypes(showAllObjectTypesCheckBox.Checked);
				UpdateControls();
			}
		}

		private void updateControlsEvent(Object sender, EventArgs e)
		{
			UpdateControls();
		}

		private void okButton_Click(Object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void addExtraButton_Click(Object sender, EventArgs e)
		{
			using (var dialog = new AddExtraObjectTypeDialog(serviceSchema))
			{
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					// Selecting the new item raises SelectedIndexChanged, which enables OK.
					// Focusing the list and calling EnsureVisible make the choice visible at once.
					var item = objectTypeListView.AddObjectTypeItem(dialog.ObjectType);
					item.Selected = true;
					item.Focused = true;
					item.EnsureVisible();
					objectTypeListView.Focus();
				}
			}
		}

		public String ObjectType
		{
			get
			{
				String result = null;
				// The result is null when nothing is selected. The designer sets MultiSelect to
				// false, so at most one item can be selected.
				if (objectTypeListView.SelectedItems.Count > 0)
				{
					result = objectTypeListView.SelectedItems[0].Name;
				}
				return result;
			}
		}

		private void InitializeControls()
		{
			objectTypeListView.Initialize(configurationType, serviceSchema);
			// Default types must be added before the first ShowObjectTypes(false) so that the
			// first load includes them.
			objectTypeListView.DefaultObjectTypes.AddRange(WebInterfaceSchemaHelper.DefaultUIObjectTypes);
			objectTypeListView.ShowObjectTypes(false);
			this.UpdateControls();
		}

		private void UpdateControls()
		{
			// "Show all" needs a schema, so it stays disabled when the dialog was given a null
			// schema.
			this.showAllObjectTypesCheckBox.Enabled = this.serviceSchema != null;
			okButton.Enabled = objectTypeListView.SelectedItems.Count > 0;
		}
	}
}
