/*
 * A dialog for picking one or more fields to add to a section, either schema properties from
 * PropertyListView or well-known "other" fields. Callers set ObjectType and ObjectControlType
 * before showing it, because both are read only once, during Load. The two radio buttons decide
 * which list is active. PropertyNames returns the names selected in that list only, and the same
 * value decides whether OK is enabled. The extra-property button can add a property the list did
 * not offer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common.Utils;

using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Strings = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
    internal partial class AddSectionFieldDialog : Form
    {
        /// <summary>
        /// These are write-only from outside and are read only by InitializeControls and
        /// ShowOtherFields. Setting them after Load has no effect on the lists.
        /// </summary>
        private string objectType;
        private WebInterfaceObjectControlType objectControlType;

        private IAdmServiceSchema serviceSchema;

        /// <summary>
        /// serviceSchema may be null. In that case Load shows a warning and the show-all checkbox
        /// stays disabled.
        /// </summary>
        public AddSectionFieldDialog(IAdmServiceSchema serviceSchema)
        {
            InitializeComponent();
            this.serviceSchema = serviceSchema;
        }

        private void addSectionFieldDialog_Load(object sender, EventArgs e)
        {
            InitializeControls();
        }

        /// <summary>
        /// UpdateControls runs after the list is rebuilt because the selection, and with it OK's
        /// Enabled state, can change.
        /// </summary>
        private void showAllPropertiesCheckBox_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                propertyListView.ShowProperties(showAllPropertiesCheckBox.Checked);

                UpdateControls();
            }
        }

        /// <summary>
        /// Also wired to ItemActivate of both lists, so activating an item closes the dialog as if
        /// OK were pressed.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void updateControlsEvent(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Matches by the second column (SubItems[1]) ignoring case, so "MAIL" finds an existing
        /// "mail" row instead of adding a duplicate. Either way the item is selected and scrolled
        /// into view. Because MultiSelect is on, rows already selected stay selected.
        /// </summary>
        private void addExtraButton_Click(object sender, EventArgs e)
        {
            using (var form = new AddExtraPropertyDialog(serviceSchema))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    string propertyName = form.PropertyName;
                    var matchedItem = default(ListViewItem);

                    foreach (ListViewItem item in propertyListView.Items)
                    {
                        if (StringComparer.OrdinalIgnoreCase.Equals(item.SubItems[1].Text, propertyName))
                        {
                            matchedItem = item;
                            break;
                        }
                    }

                    if (matchedItem == null)
                    {
                        matchedItem = propertyListView.AddProperty(propertyName);
                    }

                    matchedItem.Selected = true;
                    propertyListView.EnsureVisible(matchedItem.Index);
                }
            }
        }

        /// <summary>
        /// Returns item.Name values, not the displayed text. A selection in the inactive list is
        /// ignored. With nothing selected it returns an empty array, and UpdateControls then keeps
        /// OK disabled.
        /// </summary>
        public ICollection<string> PropertyNames
        {
            get
            {
                if (propertyRadioButton.Checked && 
                    propertyListView.SelectedItems.Count > 0)
                {
                    return propertyListView.SelectedItems
                        .Cast<ListViewItem>()
                        .Select(i => i.Name)
                        .ToArray();
                }

                if (otherRadioButton.Checked && 
                    otherListView.SelectedItems.Count > 0)
                {
                    return otherListView.SelectedItems
                        .Cast<ListViewItem>()
                        .Select(i => i.Name)
                        .ToArray();
                }

                return new string[0];
            }
        }

        public string ObjectType 
        {
            set { objectType = value; }
        }

        public WebInterfaceObjectControlType ObjectControlType
        {
            set { objectControlType = value; }
        }

        #region Helpers
        /// <summary>
        /// The order matters: the schema and object type go to PropertyListView first, then the
        /// extra default properties are added. ShowOtherFields extends ExcludeProperties before
        /// ShowProperties(false) fills the property list.
        /// </summary>
        private void InitializeControls()
        {
            if (serviceSchema == null)
            {
                var resources = new ComponentResourceManager(typeof(AddSectionFieldDialog)); 

                MessageBox.Show(
                    resources.GetString("serviceUnavailableWarning"),
                    this.Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1,
                    MainForm.CurrentCultureMessageBoxOptions);
            }

            propertyListView.Initialize(serviceSchema);
            propertyListView.ObjectType = objectType;
            AddExtraPropertiesVisibleByDefault(propertyListView.ForceShowPropertiesByDefault);

            ShowOtherFields();

            propertyListView.ShowProperties(false);

            // The "other" list becomes active only when the property list is empty and "other" has
            // items. In every other case, including both lists being empty, properties stay
            // active.
            if (propertyListView.Items.Count == 0 && 
                otherListView.Items.Count > 0)
            {
                otherRadioButton.Checked = true;
            }
            else
            {
                propertyRadioButton.Checked = true;
            }

            if (otherListView.Items.Count == 0)
            {
                otherRadioButton.Enabled = false;
            }

            UpdateControls();
        }

        /// <summary>
        /// Changes the set passed in, which is PropertyListView's own set. HashSet ignores names
        /// already present, so adding one twice has no effect.
        /// </summary>
        private static void AddExtraPropertiesVisibleByDefault(HashSet<string> properties)
        {
            properties.Add("accountExpires");
            properties.Add("lastLogon");
            properties.Add("unicodePwd");
            properties.Add("adm-ProtectedFromDeletion");
        }

        private void ShowOtherFields()
        {
            var fieldNames = WellKnownSectionFieldsHelper.GetWellKnownSectionFields(objectType, objectControlType);
            ListViewItem item;
            string displayName;

            foreach (var name in fieldNames)
            {
                item = new ListViewItem();

                item.Name = name;

                // A field with no known display name is shown by its internal name.
                if (!WellKnownSectionFieldsHelper.GetFieldDisplayName(name, out displayName))
                {
                    displayName = name;
                }

                item.Text = displayName;

                otherListView.Items.Add(item);
                
                // Each well-known field adds its substitution properties to the property list's
                // exclusions.
                propertyListView.ExcludeProperties
                    .UnionWith(WellKnownSectionFieldsHelper.GetFieldSubstitutionProperties(name));
            }
        }

        /// <summary>
        /// Exactly one list is enabled at a time. Show-all also needs a schema. OK follows
        /// PropertyNames, so it depends on both the active radio button and that list's selection.
        /// </summary>
        private void UpdateControls()
        {
            bool propsChecked = propertyRadioButton.Checked;

            addExtraButton.Enabled = propsChecked;
            propertyListView.Enabled = propsChecked;
            showAllPropertiesCheckBox.Enabled = propsChecked && serviceSchema != null;

            otherListView.Enabled = !propsChecked;

            okButton.Enabled = PropertyNames.Count > 0;
        }
        #endregion
    }
}
