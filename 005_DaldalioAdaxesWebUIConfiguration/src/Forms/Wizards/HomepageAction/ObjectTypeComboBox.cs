/*
 * Shows a drop-down list of directory object types whose last entry, "other", opens
 * AddObjectTypeDialog so the user can pick a type not yet listed. Initialize stores the
 * configuration type and schema, which the dialog and the display-name lookup both use, and then
 * adds six standard types. The dialog result and the SelectedObjectType setter both go through
 * AddObjectType, which keeps the other entry last.
 */
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	internal class ObjectTypeComboBox : System.Windows.Forms.ComboBox
	{
		#region [Fields] 
		private string configurationType;
		private IAdmServiceSchema serviceSchema;
		private ComboBoxItem otherItem;
		/// <summary>
		/// Index saved after every selection change, so a cancelled dialog can restore the earlier
		/// selection.
		/// </summary>
		private int lastSelectedIndex;
		#endregion

		#region [Constructors] 
		/// <summary>
		/// Initializes a new instance of ObjectTypeComboBox class.
		/// </summary>
		public ObjectTypeComboBox()
		{
			this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.otherItem = new ComboBoxItem("other", Strings.Other);
			this.Items.Add(this.otherItem);
			this.SelectedValueChanged += new System.EventHandler(objectTypeComboBox_SelectedValueChanged);
		}
		#endregion

		#region [Private Methods] 
		private void objectTypeComboBox_SelectedValueChanged(object sender, System.EventArgs e)
		{
			// Only the other entry opens the dialog. On OK, the setter selects the chosen type and
			// adds it if no item matches; on cancel, the previous index is restored.
			if (this.SelectedItem == this.otherItem)
			{
				using (AddObjectTypeDialog typeDialog = new AddObjectTypeDialog(this.configurationType, this.serviceSchema))
				{
					typeDialog.Text = Strings.SelectObjectType;
					if (typeDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						SelectedObjectType = typeDialog.ObjectType;
					}
					else
					{
						this.SelectedIndex = lastSelectedIndex;
					}
				}
			}
			this.lastSelectedIndex = this.SelectedIndex;
		}

		#endregion

		#region [Public Methods] 
		public void Initialize(string configurationTypeArg, IAdmServiceSchema serviceSchemaArg)
		{
			this.configurationType = configurationTypeArg;
			this.serviceSchema = serviceSchemaArg;

			this.AddObjectType("contact");
			this.AddObjectType("computer");
			this.AddObjectType("container");
			this.AddObjectType("group");
			this.AddObjectType("organizationalUnit");
			this.AddObjectType("user");
		}
		#endregion

		#region [Properties] 
		public string SelectedObjectType
		{
			get
			{
				ComboBoxItem selectedItem = (ComboBoxItem)this.SelectedItem;
				if (selectedItem == null)
				{
					return string.Empty;
				}
				string selectedValue = selectedItem.Tag as string;
				if (selectedValue == null)
				{
					return string.Empty;
				}
				return selectedValue;
			}
			set
			{
				string objectType = value ?? string.Empty;
				for (int index = 0; index < this.Items.Count; index++)
				{
					System.StringComparer comparer = System.StringComparer.OrdinalIgnoreCase;
					// Each item's Tag is matched without regard to case, so setting "User" selects
					// the item added as "user".
					if (comparer.Equals(objectType, ((ComboBoxItem)this.Items[index]).Tag.ToString()))
					{
						this.SelectedIndex = index;
						return;
					}
				}

				// A null or empty value that matches no item leaves the current selection
				// unchanged.
				if (!string.IsNullOrEmpty(objectType))
				{
					this.SelectedIndex = this.AddObjectType(objectType);
				}
			}
		}
		#endregion

		#region [Private Methods] 
		private int AddObjectType(string objectType)
		{
			ComboBoxItem item = new ComboBoxItem(objectType, WebInterfaceSchemaHelper.GetObjectTypeDisplayName(objectType, this.serviceSchema));
			// Inserting at Count - 1 puts the new item just before the other entry. With the six
			// standard types plus other, a new type lands at index 6 and other moves to index 7.
			this.Items.Insert(this.Items.Count - 1, item);
			return this.Items.IndexOf(item);
		}
		#endregion
		
	}
}
