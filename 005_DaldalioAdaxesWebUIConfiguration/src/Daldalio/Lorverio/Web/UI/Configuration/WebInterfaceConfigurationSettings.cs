/*
 * Wraps one WebInterfaceSection configuration element as editable settings. Four flags are kept in
 * this class's own fields; everything else is handed to sub-settings objects, each bound to a
 * child element of the same section or to the section itself. The caller assigns
 * ConfigurationObject (and DefaultConfigurationObject) first, since Load, Save and IsModified each
 * begin by passing the section to ThrowIfConfigElementIsNull. Load copies section values into the
 * fields and then loads every sub-settings object, the caller edits through the properties, and
 * Save writes the fields back and saves every sub-settings object. IsModified compares the fields
 * with the section and then asks each sub-settings object.
 */
using Daldalio.Lorverio.Web.UI.Configuration.Settings;
using Daldalio.Lorverio.Web.UI.Configuration.Utils;
using Daldalio.Lorverio.Web.Configuration;

namespace Daldalio.Lorverio.Web.UI.Configuration
{
	internal class WebInterfaceConfigurationSettings : WebInterfaceSettingsImpl
	{
		/// <summary>
		/// Element bound through the ConfigurationObject setter; it stays null until that setter
		/// runs, and Load, Save and IsModified read or write it directly.
		/// </summary>
		private WebInterfaceSection section;

		/// <summary>
		/// Working copies of the three flags stored under
		/// ManageActiveDirectorySettings.BrowseActiveDirectorySettings: Load fills them, the
		/// properties change them, and only Save writes them back to the section.
		/// </summary>
		private bool displayBrowseControls;
		private bool displayBrowseActiveDirectoryNode;
		private bool displayBrowseBusinessUnitsNode;

		/// <summary>
		/// Holds the inverse of section.DoNotShowExecutionLogForSucceededOperation: a section value
		/// of false loads here as true, and Save negates it again.
		/// </summary>
		private bool showAlwaysExecutionLog;

		#region sub-settings

		/// <summary>
		/// Each sub-settings object is created once in the constructor and kept for this object's
		/// lifetime; only its bound elements change when ConfigurationObject or
		/// DefaultConfigurationObject is assigned.
		/// </summary>
		private WebInterfaceGridViewSettings gridSettings;
		private WebInterfaceObjectTypesSettings objectTypesSettings;
		private WebInterfaceOperationsSettings operationsSettings;
		private WebInterfaceBrowseActiveDirectorySettings browseSettings;

		private WebInterfaceHomeComponentSettings homeComponent;
		private WebInterfaceSearchComponentSettings searchComponent;
		private WebInterfaceReportsComponentSettings reportsComponent;
		/// <summary>
		/// These nine share one type and differ only in which child element of the section they are
		/// bound to.
		/// </summary>
		private WebInterfaceComponentSettings passwordSelfServiceComponent;
		private WebInterfaceComponentSettings favoritesComponent;
		private WebInterfaceComponentSettings basketComponent;
		private WebInterfaceComponentSettings myPropertiesComponent;
		private WebInterfaceComponentSettings myTeamComponent;
		private WebInterfaceComponentSettings myDepartmentComponent;
		private WebInterfaceComponentSettings myManagedObjectsComponent;
		private WebInterfaceComponentSettings approvalsComponent;
		private WebInterfaceComponentSettings mySettingsComponent;

		private WebInterfacePasswordManagementSettings passwordManagementSettings;

		private WebInterfaceBrandableSettings brandableSettings;

		private WebInterfacePageFooterSettings pageFooterSettings;
		private WebInterfaceUserPhotosSettings userPhotosSettings;

		#endregion

		/// <summary>
		/// The same type string goes to the base and to every sub-settings object; the properties
		/// return usable objects right away, but no element is bound until ConfigurationObject is
		/// assigned.
		/// </summary>
		public WebInterfaceConfigurationSettings(string type)
			: base(type)
		{
			gridSettings = new WebInterfaceGridViewSettings(type);
			objectTypesSettings = new WebInterfaceObjectTypesSettings(type);
			operationsSettings = new WebInterfaceOperationsSettings(type);
			browseSettings = new WebInterfaceBrowseActiveDirectorySettings(type);

			homeComponent = new WebInterfaceHomeComponentSettings(type);
			searchComponent = new WebInterfaceSearchComponentSettings(type);
			reportsComponent = new WebInterfaceReportsComponentSettings(type);
			passwordSelfServiceComponent = new WebInterfaceComponentSettings(type);
			favoritesComponent = new WebInterfaceComponentSettings(type);
			basketComponent = new WebInterfaceComponentSettings(type);
			myPropertiesComponent = new WebInterfaceComponentSettings(type);
			myTeamComponent = new WebInterfaceComponentSettings(type);
			myDepartmentComponent = new WebInterfaceComponentSettings(type);
			myManagedObjectsComponent = new WebInterfaceComponentSettings(type);
			approvalsComponent = new WebInterfaceComponentSettings(type);
			mySettingsComponent = new WebInterfaceComponentSettings(type);

			passwordManagementSettings = new WebInterfacePasswordManagementSettings(type);

			brandableSettings = new WebInterfaceBrandableSettings(type);

			pageFooterSettings = new WebInterfacePageFooterSettings(type);
			userPhotosSettings = new WebInterfaceUserPhotosSettings(type);
		}

		public WebInterfaceGridViewSettings GridSettings 
		{ get { return gridSettings; } }
		
		public WebInterfaceObjectTypesSettings ObjectTypesSettings 
		{ get { return objectTypesSettings; } }
		
		public WebInterfaceOperationsSettings OperationsSettings 
		{ get { return operationsSettings; } }
		
		/// <summary>
		/// Bound to the same BrowseActiveDirectorySettings element whose three display flags this
		/// class also mirrors in its own fields.
		/// </summary>
		public WebInterfaceBrowseActiveDirectorySettings BrowseADSettings 
		{ get { return browseSettings; } }
		
		public WebInterfaceHomeComponentSettings HomeComponent 
		{ get { return homeComponent; } }

		public WebInterfaceSearchComponentSettings SearchComponent
		{ get { return searchComponent; } }

		public WebInterfaceReportsComponentSettings ReportsComponent
		{ get { return reportsComponent; } }

		public WebInterfaceComponentSettings PasswordSelfService
		{ get { return passwordSelfServiceComponent; } }

		public WebInterfaceComponentSettings MyFavoritesComponent 
		{ get { return favoritesComponent; } }
		
		public WebInterfaceComponentSettings BasketComponent 
		{ get { return basketComponent; } }
		
		public WebInterfaceComponentSettings MyPropertiesComponent 
		{ get { return myPropertiesComponent; } }
		
		public WebInterfaceComponentSettings MyTeamComponent 
		{ get { return myTeamComponent; } }
		
		public WebInterfaceComponentSettings MyDepartmentComponent 
		{ get { return myDepartmentComponent; } }
		
		public WebInterfaceComponentSettings MyManagedObjectsComponent 
		{ get { return myManagedObjectsComponent; } }
		
		public WebInterfaceComponentSettings ApprovalsComponent 
		{ get { return approvalsComponent; } }
		
		public WebInterfaceComponentSettings MySettingsComponent 
		{ get { return mySettingsComponent; } }

		public WebInterfacePasswordManagementSettings PasswordManagement
		{ get { return passwordManagementSettings; } }

		public WebInterfaceBrandableSettings BrandableSettings
		{ get { return brandableSettings; } }

		/// <summary>
		/// The setter changes only the field; the section keeps its old value until Save, so
		/// IsModified reports the difference meanwhile.
		/// </summary>
		public bool DisplayBrowseControls
		{
			get { return displayBrowseControls; }
			set
			{
				displayBrowseControls = value;
			}
		}

		public bool DisplayBrowseActiveDirectoryNode
		{
			get { return displayBrowseActiveDirectoryNode; }
			set
			{
				displayBrowseActiveDirectoryNode = value;
			}
		}

		public bool DisplayBrowseBusinessUnitsNode
		{
			get { return displayBrowseBusinessUnitsNode; }
			set
			{
				displayBrowseBusinessUnitsNode = value;
			}
		}

		/// <summary>
		/// True means the execution log is shown even when an operation succeeds, the opposite
		/// sense of the section's flag.
		/// </summary>
		public bool ShowAlwaysExecutionLog
		{
			get { return showAlwaysExecutionLog; }
			set
			{
				showAlwaysExecutionLog = value;
			}
		}

		public WebInterfacePageFooterSettings PageFooter
		{
			get { return pageFooterSettings; }
		}

		public WebInterfaceUserPhotosSettings UserPhotos
		{
			get { return userPhotosSettings; }
		}

		/// <summary>
		/// The getter returns the bound section, or null before the first assignment.
		/// </summary>
		public override object ConfigurationObject
		{
			get
			{
				return section;
			}
			set
			{
				// The field is overwritten before the type check, so a null or wrongly typed value
				// replaces any section bound earlier and reaches the invalid-cast helper.
				section = value as WebInterfaceSection;
				if (section == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(WebInterfaceSection));
				}

                // Most sub-settings get their matching child element; operationsSettings and
                // pageFooterSettings get the whole section, and userPhotosSettings gets the
                // UserPhotos element nested inside the DirectoryGridView element that gridSettings
                // is bound to.
                objectTypesSettings.ConfigurationObject = section.ManageActiveDirectorySettings.ObjectTypes;
                operationsSettings.ConfigurationObject = section;
                browseSettings.ConfigurationObject = section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings;
				gridSettings.ConfigurationObject = section.DirectoryGridView;

                homeComponent.ConfigurationObject = section.HomeComponent;
                searchComponent.ConfigurationObject = section.SearchComponent;
				reportsComponent.ConfigurationObject = section.ReportsComponent;
                passwordSelfServiceComponent.ConfigurationObject = section.PasswordSelfServiceComponent;
                favoritesComponent.ConfigurationObject = section.MyFavoritesComponent;
                basketComponent.ConfigurationObject = section.BasketComponent;
                myPropertiesComponent.ConfigurationObject = section.MyPropertiesComponent;
                myTeamComponent.ConfigurationObject = section.MyTeamComponent;
                myDepartmentComponent.ConfigurationObject = section.MyDepartmentComponent;
                myManagedObjectsComponent.ConfigurationObject = section.MyManagedObjectsComponent;
                approvalsComponent.ConfigurationObject = section.ApprovalsComponent;
                mySettingsComponent.ConfigurationObject = section.MySettingsComponent;

                passwordManagementSettings.ConfigurationObject = section.PasswordManagementSettings;

                brandableSettings.ConfigurationObject = section.BrandableUIElement;

                pageFooterSettings.ConfigurationObject = section;
                userPhotosSettings.ConfigurationObject = section.DirectoryGridView.UserPhotos;
			}
		}

        /// <summary>
        /// Binds each sub-settings object to the matching part of the default section, following
        /// the same mapping as ConfigurationObject, and only then passes the value to the base.
        /// </summary>
        public override object DefaultConfigurationObject
        {
            set
            {
                // A null or wrongly typed value leaves defSection null and reaches the same
                // invalid-cast helper as ConfigurationObject.
                WebInterfaceSection defSection = value as WebInterfaceSection;
                if (defSection == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(WebInterfaceSection));
                }

                objectTypesSettings.DefaultConfigurationObject = defSection.ManageActiveDirectorySettings.ObjectTypes;
                operationsSettings.DefaultConfigurationObject = defSection;
                browseSettings.DefaultConfigurationObject = defSection.ManageActiveDirectorySettings.BrowseActiveDirectorySettings;
                gridSettings.DefaultConfigurationObject = defSection.DirectoryGridView;

                homeComponent.DefaultConfigurationObject = defSection.HomeComponent;
                searchComponent.DefaultConfigurationObject = defSection.SearchComponent;
                reportsComponent.DefaultConfigurationObject = defSection.ReportsComponent;
                passwordSelfServiceComponent.DefaultConfigurationObject = defSection.PasswordSelfServiceComponent;
                favoritesComponent.DefaultConfigurationObject = defSection.MyFavoritesComponent;
                basketComponent.DefaultConfigurationObject = defSection.BasketComponent;
                myPropertiesComponent.DefaultConfigurationObject = defSection.MyPropertiesComponent;
                myTeamComponent.DefaultConfigurationObject = defSection.MyTeamComponent;
                myDepartmentComponent.DefaultConfigurationObject = defSection.MyDepartmentComponent;
                myManagedObjectsComponent.DefaultConfigurationObject = defSection.MyManagedObjectsComponent;
                approvalsComponent.DefaultConfigurationObject = defSection.ApprovalsComponent;
                mySettingsComponent.DefaultConfigurationObject = defSection.MySettingsComponent;

                passwordManagementSettings.DefaultConfigurationObject = defSection.PasswordManagementSettings;

                brandableSettings.DefaultConfigurationObject = defSection.BrandableUIElement;

                pageFooterSettings.DefaultConfigurationObject = defSection;
                userPhotosSettings.DefaultConfigurationObject = defSection.DirectoryGridView.UserPhotos;

                // The base receives the original value, not the cast reference.
                base.DefaultConfigurationObject = value;
            }
        }

		/// <summary>
		/// Returns true at the first difference found: first the three browse flags, then the
		/// execution-log flag, then the sub-settings in the listed order, where the || chain stops
		/// calling IsModified once one returns true.
		/// </summary>
		public override bool IsModified()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(section);

			// Browse controls on navigation panel
			if ((section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseControlsOnNavigationPanel != 
				displayBrowseControls) ||
                (section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseActiveDirectoryNode !=
				displayBrowseActiveDirectoryNode) ||
                (section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseBusinessUnitsNode !=
				displayBrowseBusinessUnitsNode))
			{
				return true;
			}

			// Show execution log for succeeded operations
			if (section.DoNotShowExecutionLogForSucceededOperation == showAlwaysExecutionLog)
			{
				return true;
			}

			return
                userPhotosSettings.IsModified()     ||
                pageFooterSettings.IsModified()     ||
                objectTypesSettings.IsModified()    ||
                operationsSettings.IsModified()     ||
                browseSettings.IsModified()         ||     
                gridSettings.IsModified()           ||  
                homeComponent.IsModified()          ||
                searchComponent.IsModified()        ||
                reportsComponent.IsModified()       ||
                passwordSelfServiceComponent.IsModified() ||
                favoritesComponent.IsModified()     ||
                basketComponent.IsModified()        ||
                myPropertiesComponent.IsModified()  ||
                myTeamComponent.IsModified()        ||
                myDepartmentComponent.IsModified()  ||
                myManagedObjectsComponent.IsModified() ||
                approvalsComponent.IsModified()     ||
                mySettingsComponent.IsModified()    ||
                passwordManagementSettings.IsModified() ||
                brandableSettings.IsModified();
		}

		/// <summary>
		/// Overwrites any unsaved edits in the fields and in each sub-settings object with the
		/// section's current values.
		/// </summary>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(section);

            // Records the section's ConfigurationSetId in the shared manager's ConfigurationSetIds
            // under this object's type, adding or replacing that key; Save does not touch this
            // entry.
            WebInterfaceConfigurationManager.Instance.ConfigurationSetIds[type] = section.ConfigurationSetId;

			// "Browse controls on navigation panel"
			displayBrowseControls = section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseControlsOnNavigationPanel;
            // Read from the same element that browseSettings is bound to.
            displayBrowseActiveDirectoryNode = section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseActiveDirectoryNode;
            displayBrowseBusinessUnitsNode = section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseBusinessUnitsNode;
			// Show execution log for succeeded operations
			showAlwaysExecutionLog = !section.DoNotShowExecutionLogForSucceededOperation;

            // Sub-settings load after the flags, each from the element bound to it in
            // ConfigurationObject.
            userPhotosSettings.Load();
            pageFooterSettings.Load();
			objectTypesSettings.Load();
			operationsSettings.Load();
			browseSettings.Load();
			gridSettings.Load();
            homeComponent.Load();
            searchComponent.Load();
			reportsComponent.Load();
			passwordSelfServiceComponent.Load();
			favoritesComponent.Load();
			basketComponent.Load();
			myPropertiesComponent.Load();
			myTeamComponent.Load();
			myDepartmentComponent.Load();
			myManagedObjectsComponent.Load();
			approvalsComponent.Load();
			mySettingsComponent.Load();
			passwordManagementSettings.Load();
            brandableSettings.Load();
		}

		/// <summary>
		/// Writes the four fields into the section, then saves each sub-settings object in the same
		/// order that Load uses.
		/// </summary>
		public override void Save()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(section);

			// "Browse controls on navigation panel"
			section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseControlsOnNavigationPanel = displayBrowseControls;
            // Written into the same element that browseSettings is bound to; browseSettings.Save
            // runs after these assignments.
            section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseActiveDirectoryNode = displayBrowseActiveDirectoryNode;
            section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseBusinessUnitsNode = displayBrowseBusinessUnitsNode;

			// Show execution log for succeeded operations
			section.DoNotShowExecutionLogForSucceededOperation = !showAlwaysExecutionLog;

            // Each sub-settings object writes to the element it was bound to, which for
            // pageFooterSettings and operationsSettings is this same section.
            userPhotosSettings.Save();
            pageFooterSettings.Save();
			objectTypesSettings.Save();
			operationsSettings.Save();
			browseSettings.Save();
			gridSettings.Save();
			homeComponent.Save();
			searchComponent.Save();
            reportsComponent.Save();
			passwordSelfServiceComponent.Save();
			favoritesComponent.Save();
			basketComponent.Save();
			myPropertiesComponent.Save();
			myTeamComponent.Save();
			myDepartmentComponent.Save();
			myManagedObjectsComponent.Save();
			approvalsComponent.Save();
			mySettingsComponent.Save();
			passwordManagementSettings.Save();
            brandableSettings.Save();
		}
	}
}
