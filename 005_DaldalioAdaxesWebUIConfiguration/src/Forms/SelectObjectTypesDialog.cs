using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common.Utils;


using WaitCursor = Daldalio.Adaxes.WinForms.Common.Utils.WaitCursor;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms {
	/// <summary> Used to choose object types from the list of all available. </summary>
	internal partial class SelectObjectTypesDialog : Form {
		#region Instance fields

		DialogData data;

		#endregion

		#region Private static readonly fields

		static readonly StringComparer oic = StringComparer.OrdinalIgnoreCase;

		#endregion

		#region Constructor

		/// <summary> Initializes a new instance of the SelectObjectTypesDialog class. </summary>
		public SelectObjectTypesDialog() {
			InitializeComponent();
			// With this false, OK stays disabled until at least one type is checked.
			AllowEmptySelection = false;
		}

		#endregion

		#region Instance properties

		/// <summary>
		/// Gets or sets a value indicating whether an empty selection is allowed.
		/// Set to false by default.
		/// </summary>
		internal bool AllowEmptySelection { get; set; }

		#endregion

		#region Event handlers

		void showAllCheckBox_Click(object sender, EventArgs e) {
			using (new WaitCursor()) {
				//Only updates the grid. Doesn't touch the checked selection.
				list.ShowObjectTypes(showAllCheckBox.Checked);
			}
			UpdateControls();
		}

		void listContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			listToggleStripMenuItem.Enabled = !(null == this.list.FocusedItem);
			listCopyStripMenuItem.Enabled = !(null == this.list.FocusedItem);
			// Select all is disabled when every item is already selected, including an empty list
			// where both counts are zero.
			listSelectAllStripMenuItem.Enabled = !(this.list.Items.Count == this.list.SelectedItems.Count);
		}

		void list_ItemChecked(object sender, ItemCheckedEventArgs e) {
			UpdateControls();
		}

		void list_ClientSizeChanged(object sender, EventArgs e) {
			// The header is hidden and there is one column, so it is stretched to the full client
			// width.
			objTypeColumn.Width = list.ClientSize.Width;
		}

		#endregion

		#region Implementation

		private void InitializeControls() {
			//Disable AddAll functionality if it's impossible.
			if (null == data.AdmService) {
				showAllCheckBox.Enabled = false;
			}

			IAdmServiceSchema schema =
				WebInterfaceConfigurationManager.Instance.GetServiceSchema(data.ConfigType
				, e => { });
			list.Initialize(data.ConfigType, schema);
			okButton.Text = Strings.Ok;
			cancelButton.Text = Strings.Cancel;
			this.list.ExcludeObjectTypes.AddRange(this.data.ExcludeObjectTypes);
			// Selected types join the defaults so they appear even when not default; the union
			// ignores case, e.g. {user, group} with {User, computer} gives {user, group,
			// computer}.
			this.list.DefaultObjectTypes.AddRange(this.data.DefaultObjectTypes.Union(this.data.SelectedObjectTypes, oic));
			// Checking runs after excludes and defaults are loaded into the list.
			this.list.SetCheckedObjectTypes(this.data.SelectedObjectTypes);

			UpdateControls();
		}

		void UpdateControls() {
			var checkedItems = list.GetCheckedObjectTypes();
			// A null or empty checked list disables OK unless AllowEmptySelection is set.
			if (AllowEmptySelection || (checkedItems != null && checkedItems.Count > 0)) {
				okButton.Enabled = true;
			} else {
				okButton.Enabled = false;
			}

			list_ClientSizeChanged(this, EventArgs.Empty);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Pass all necessary data to Dialog, such as previously selected types, object types restrictions, etc.
		/// </summary>
		/// <param name="dialogData"> Data with all necessary things for dialog. </param>
		public void SetData(DialogData dialogData) {
			if (dialogData == null) {
				throw new System.ArgumentNullException("dialogData");
			}
			this.data = dialogData.GetCopy();
			// Needs data, so it must follow the assignment above.
			InitializeControls();
			// A failure while filling the list is logged at Information level and not rethrown.
			try {
				using (new WaitCursor()) {
					list.ShowObjectTypes(showAllCheckBox.Checked);
				}
			} catch (Exception ex) {
				Logger.Log(Daldalio.Adaxes.MessageType.Information, ex);
			}
		}
		/// <summary> Gets selected object types list. </summary>
		/// <returns> Returns list of object types </returns>
		public String[] GetData() {
			var selectedObjectTypes = list.GetCheckedObjectTypes().ToArray();
			return selectedObjectTypes;
		}
		#endregion

		
	}
}
