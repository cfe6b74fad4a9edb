/*
 * Lets the user choose which directory object types the Web interface shows in its object grid and
 * in its browse dialog, using one WebInterfaceBrowseActiveDirectorySettings instance. The
 * constructor builds the controls and then fills both ObjectTypeListView lists from the service
 * schema, the default types and the stored settings. The base form drives LoadSettings,
 * UpdateData, IsModified and SaveSettings. UpdateData(true) copies the checked list entries into
 * the settings, and UpdateData(false) copies the settings into the lists. The two lists have the
 * same setup and matching handlers, one set for each list.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
	internal partial class ConfigureObjectTypesDialog : ConfigurationSettingsBaseForm
	{
		private WebInterfaceBrowseActiveDirectorySettings browseSettings;

		/// <summary>
		/// The settings must be assigned before InitializeControls, because it reads their
		/// configuration type and object type lists.
		/// </summary>
		public ConfigureObjectTypesDialog(WebInterfaceBrowseActiveDirectorySettings browseSettings)
		{
			InitializeComponent();

			this.browseSettings = browseSettings;
			this.InitializeControls();
		}

		/// <summary>
		/// Refills the grid list to match the new state of its show-all box, under a wait cursor.
		/// </summary>
		private void objectsGridShowAllCheckBox_Click(object sender, EventArgs e)
		{
			using (new WaitCursor())
			{
				this.objectsGridListView.ShowObjectTypes(this.objectsGridShowAllCheckBox.Checked);
			}
		}

		private void browseDialogShowAllCheckBox_Click(object sender, EventArgs e)
		{
			using (new WaitCursor())
			{
				this.browseDialogListView.ShowObjectTypes(this.browseDialogShowAllCheckBox.Checked);
			}
		}

		/// <summary>
		/// Copy and toggle work on the focused item, so they are enabled only when a list item has
		/// focus. Select all stays enabled until every item is selected: 6 items with 4 selected
		/// enables it, and 6 with 6 selected disables it.
		/// </summary>
		private void objectsGridListContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			this.objectsGridListToggleStripMenuItem.Enabled = (this.objectsGridListView.FocusedItem != null);
			this.objectsGridListCopyStripMenuItem.Enabled = (this.objectsGridListView.FocusedItem != null);
			this.objectsGridListSelectAllStripMenuItem.Enabled = (this.objectsGridListView.Items.Count != this.objectsGridListView.SelectedItems.Count);
		}

		private void browseDialogListContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			this.browseDialogListToggleStripMenuItem.Enabled = (this.browseDialogListView.FocusedItem != null);
			this.browseDialogListCopyStripMenuItem.Enabled = (this.browseDialogListView.FocusedItem != null);
			this.browseDialogListSelectAllStripMenuItem.Enabled = (this.browseDialogListView.Items.Count != this.browseDialogListView.SelectedItems.Count);
		}

		// ConfigurationSettingsBaseForm members implementation
		protected override bool SaveSettings()
		{
			// Writes the browse settings through the shared configuration manager. This method
			// always returns true.
			WebInterfaceConfigurationManager.Instance.SaveConfigurationSettings(this.browseSettings, null);
			return true;
		}

		protected override void LoadSettings()
		{
			this.browseSettings.Load(); 
		}

		protected override void UpdateData(bool save)
		{
			this.UpdateObjectTypes(save);
		}

		protected override bool IsModified()
		{
			return this.browseSettings.IsModified();
		}

		#region Initialization methods
		private void InitializeControls()
		{
			Interop.Adsi.PersistentObjects.IAdmService admService =
				WebInterfaceConfigurationManager.Instance.GetService(
					this.browseSettings.ConfigurationType, e => {}
				);
			// When no service is returned, both show-all boxes are disabled.
			if (admService == null)
			{
				this.objectsGridShowAllCheckBox.Enabled = false;
				this.browseDialogShowAllCheckBox.Enabled = false;
			}

			IAdmServiceSchema serviceSchema = admService.GetSchemaOrDefault();

			// Both lists are initialized with the same configuration type and schema before their
			// defaults and exclusions are added.
			this.objectsGridListView.Initialize(this.browseSettings.ConfigurationType, serviceSchema);
			this.browseDialogListView.Initialize(this.browseSettings.ConfigurationType, serviceSchema);

			this.objectsGridListView.DefaultObjectTypes.AddRange(GetDefaultGridObjectTypes());
			this.objectsGridListView.ExcludeObjectTypes.Add("inetOrgPerson");
			this.browseDialogListView.DefaultObjectTypes.AddRange(GetDefaultBrowseDialogObjectTypes());
			this.browseDialogListView.ExcludeObjectTypes.Add("inetOrgPerson");

			// The stored settings are loaded into the lists only after the defaults and exclusions
			// are in place.
			this.UpdateObjectTypes(false);
		}

		private void UpdateObjectTypes(bool save)
		{
			if (save)
			{
				// Clearing first makes each settings list an exact copy of the checked entries, so
				// types that are no longer checked are removed.
				this.browseSettings.GridObjectTypes.Clear();
				this.browseSettings.GridObjectTypes.AddRange(
					this.objectsGridListView.GetCheckedObjectTypes()
				);

				this.browseSettings.BrowseDialogObjectTypes.Clear();
				this.browseSettings.BrowseDialogObjectTypes.AddRange(
					this.browseDialogListView.GetCheckedObjectTypes()
				);
			}
			else
			{
				// For each list, the stored types are checked first, and then the list is filled
				// according to its show-all box.
				this.browseDialogListView.SetCheckedObjectTypes(this.browseSettings.BrowseDialogObjectTypes);
				this.browseDialogListView.ShowObjectTypes(this.browseDialogShowAllCheckBox.Checked);
				this.objectsGridListView.SetCheckedObjectTypes(this.browseSettings.GridObjectTypes);
				this.objectsGridListView.ShowObjectTypes(this.objectsGridShowAllCheckBox.Checked);
			}
		}

		/// <summary>
		/// The seven default types for the grid. A new list is built on each call.
		/// </summary>
		private static System.Collections.Generic.IList<string> GetDefaultGridObjectTypes()
		{
			return new System.Collections.Generic.List<string>
			{
				"builtinDomain",
				"computer", "contact", "container", "group", "user",
				"organizationalUnit"
			};
		}

		/// <summary>
		/// The browse dialog defaults are three of the grid defaults.
		/// </summary>
		private static System.Collections.Generic.IList<string> GetDefaultBrowseDialogObjectTypes()
		{
			return new System.Collections.Generic.List<string>
			{
				"builtinDomain", "container", "organizationalUnit"
			};
		}
		#endregion
	}
}
