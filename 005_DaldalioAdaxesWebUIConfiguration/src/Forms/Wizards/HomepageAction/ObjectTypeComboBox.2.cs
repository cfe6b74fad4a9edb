/*
 * Drop-down list of directory object types whose last entry, Other, opens a dialog for picking a
 * type that is not yet listed. Initialize must run first: it stores the configuration type and its
 * service schema, which are used for display names and by the dialog, and adds six standard types.
 * Each item's Tag holds the type name; SelectedObjectType reads it, and when set, selects a
 * matching item or inserts a new one. Cancelling the dialog restores the previous selection.
 */
using System;
using System.Windows.Forms;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
	internal class ObjectTypeComboBox : ComboBox
	{
		private string configurationType;
		private IAdmServiceSchema serviceSchema;

		private ComboBoxItem otherItem;
		/// <summary>
		/// Starts at 0 until the first selection change.
		/// </summary>
		private int lastSelectedIndex;//for recovering selection

		#region Constructor
		public ObjectTypeComboBox()
		{
			this.DropDownStyle = ComboBoxStyle.DropDownList;

			otherItem = new ComboBoxItem("other", Strings.Other);
			this.Items.Add(otherItem);
			this.SelectedValueChanged += objectTypeComboBox_SelectedValueChanged;

		}
		#endregion

		#region Event handlers

		private void objectTypeComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			if (SelectedItem == otherItem)
			{
				using (AddObjectTypeDialog dlg = new AddObjectTypeDialog(configurationType))
				{
					dlg.Text = Strings.SelectObjectType;
					if (dlg.ShowDialog() == DialogResult.OK)
					{
						SelectedObjectType = dlg.ObjectType;					
					}
					else
					{
						this.SelectedIndex = lastSelectedIndex;					
					}
				}
			}
			lastSelectedIndex = this.SelectedIndex;
		}

		#endregion

		public void Initialize(string type)
		{
			configurationType = type;
			serviceSchema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(type);
			
			AddObjectType("contact");
			AddObjectType("computer");
			AddObjectType("container");
			AddObjectType("group");
			AddObjectType("organizationalUnit");
			AddObjectType("user");
		}

		private int AddObjectType(string objectType)
		{
			ComboBoxItem cbItem = new ComboBoxItem(objectType, WebInterfaceSchemaHelper.GetObjectTypeDisplayName(objectType, serviceSchema));
			
			// Inserting at Count - 1 keeps Other last. After Initialize, user is at index 5 and
			// Other at 6; adding one more type puts it at 6 and moves Other to 7.
			this.Items.Insert(this.Items.Count - 1, cbItem);//add the item before the 'other'

			return this.Items.IndexOf(cbItem);
		}

		#region Properties

		/// <summary>
		/// Gets/sets selected object type
		/// </summary>
		public string SelectedObjectType
		{
			get
			{
				if (this.SelectedItem == null)
				{
					return string.Empty;
				}
				string objType = ((ComboBoxItem) SelectedItem).Tag as string;
				if (objType == null)
				{
					return string.Empty;
				} else
				{
					return objType;
				}
			}
			set
			{
				string objTypeToSelect = (value != null) ? value : string.Empty;

				for(int i=0; i < Items.Count; i++)
				{
					StringComparer comp = StringComparer.OrdinalIgnoreCase;
					// Tags are matched ignoring case, so "User" selects the user item. A null or
					// empty value that matches nothing leaves the selection unchanged.
					if (comp.Equals(objTypeToSelect, (((ComboBoxItem) (Items[i])).Tag).ToString()))
					{//we found the object type
						this.SelectedIndex = i;
						return;
					}
				}
				if (objTypeToSelect != string.Empty)//if not existing in the list, add it
				{
					this.SelectedIndex = AddObjectType(objTypeToSelect);
				}
			}
		}
		#endregion
	} //EOC ObjectTypeComboBox
}
