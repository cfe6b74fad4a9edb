/*
 * Lets the user choose one property from a schema-backed list, or add an extra one by name, and
 * exposes the choice through PropertyName and PropertyDisplayName. The constructor ties the list
 * to the schema, and Load fills it with the default property set. The display settings exposed as
 * properties are therefore in place when that fill runs, as long as they are set before the dialog
 * is shown. Activating an item or pressing OK closes the dialog with OK. The OK button is enabled
 * only while an item is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
	internal partial class AddPropertyDialog : Form
	{
		IAdmServiceSchema serviceSchema;

		/// <summary>
		/// serviceSchema may be null; the dialog then warns on load when the list is empty.
		/// </summary>
		public AddPropertyDialog(IAdmServiceSchema serviceSchema)
		{
			InitializeComponent();

			this.serviceSchema = serviceSchema;
			this.propertyListView.Initialize(serviceSchema);
		}

		private void addPropertyDialog_Load(object sender, EventArgs e)
		{
			InitializeControls();
		}

		private void showAllPropertiesCheckBox_Click(object sender, EventArgs e)
		{
			using (new WaitCursor())
			{
				propertyListView.ShowProperties(showAllPropertiesCheckBox.Checked);
				UpdateControls();
			}
		}

		private void updateControlsEvent(object sender, EventArgs e)
		{
			UpdateControls();
		}

		/// <summary>
		/// Also bound to item activation in the list, so double-clicking an item accepts it.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void addExtraButton_Click(object sender, EventArgs e)
		{
			using (var dlg = new AddExtraPropertyDialog(serviceSchema))
			{
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					string propertyName = dlg.PropertyName;
					var item = this.propertyListView.FindProperty(propertyName);
					if (item == null)
						item = this.propertyListView.AddProperty(propertyName);
					item.Selected = true;
					this.propertyListView.EnsureVisible(item.Index);
				}
			}
		}

		#region Public properties

		public string Title
		{
			get { return titleLabel.Text; }
			set { titleLabel.Text = value; }
		}

		/// <summary>
		/// Returns the selected item's Name (the property's name) or null when nothing is selected.
		/// </summary>
		public string PropertyName
		{
			get
			{
				string result = null;
				if (propertyListView.SelectedItems.Count > 0)
				{
					result = propertyListView.SelectedItems[0].Name;
				}
				return result;
			}
		}


		/// <summary>
		/// Same as PropertyName but reads the item's visible Text; null when nothing is selected.
		/// </summary>
		public string PropertyDisplayName
		{
			get
			{
				string result = null;
				if (propertyListView.SelectedItems.Count > 0)
				{
					result = propertyListView.SelectedItems[0].Text;
				}
				return result;
			}
		}

		public string[] ObjectTypes
		{
			// Null becomes an empty array; ToArray gives the list its own array instead of the
			// caller's.
			set { this.propertyListView.ObjectTypes = (value ?? new string[] { }).ToArray(); }
		}

		public bool ShowAliases
		{
			set { this.propertyListView.ShowAliases = value; }
		}

		public bool ShowBinary
		{
			set { this.propertyListView.ShowBinary = value; }
		}

		public bool ShowVirtualProperties
		{
			set { this.propertyListView.ShowVirtualProperties = value; }
		}

		public HashSet<string> ForceShowPropertiesByDefault
		{
			get { return this.propertyListView.ForceShowPropertiesByDefault; }
		}

		#endregion

		#region Private methods

		private void InitializeControls()
		{
			this.propertyListView.ShowProperties(false);

			// The warning appears only when there is no schema and the list ended up with no
			// items.
			if (this.serviceSchema == null && this.propertyListView.Items.Count == 0)
			{
				System.ComponentModel.ComponentResourceManager resources =
					new System.ComponentModel.ComponentResourceManager(typeof(AddPropertyDialog));
				MessageBox.Show(resources.GetString("serviceUnavailableWarning"),
					this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning,
					MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);
			}

			UpdateControls();
		}

		private void UpdateControls()
		{
			this.showAllPropertiesCheckBox.Enabled = (this.serviceSchema != null);
			// Keeps OK disabled until a property is chosen, so PropertyName is non-null when OK is
			// pressed.
			this.okButton.Enabled = (this.propertyListView.SelectedItems.Count > 0);
		}

		#endregion
	}
}
