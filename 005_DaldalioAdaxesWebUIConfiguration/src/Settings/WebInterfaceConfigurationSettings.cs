/*
 * Keeps an editable copy of the top-level web interface section. A few flags and the display-name
 * property list sit in fields, and 25 nested settings objects each buffer one part of the section.
 * Setting ConfigurationObject attaches the section and gives every nested object its part, which
 * must happen before Load, Save or IsModified. Load and Save copy the own fields in each direction
 * and then call the same method on every nested object. IsModified checks the own fields first,
 * then the nested objects, and stops at the first difference. Load also records the section's
 * configuration set id in the shared configuration manager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Web.Configuration;
using System;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// 'WebInterface' section settings.
    /// </summary>
    internal class WebInterfaceConfigurationSettings : WebInterfaceSettingsImpl
    {
        #region Fields
        // Configuration
        private WebInterfaceSection section;

        // Buffered
        private bool displayBrowseControls;
        /// <summary>
        /// Buffered copies of the browse-tree flags read from
        /// ManageActiveDirectorySettings.BrowseActiveDirectorySettings. They differ from the
        /// section only between a property set and the next Save.
        /// </summary>
        private bool displayBrowseActiveDirectoryNode;
        private bool displayBrowseBusinessUnitsNode;
        /// <summary>
        /// Stored with the opposite sense of the section's
        /// DoNotShowExecutionLogForSucceededOperation. A section value of false loads as true here,
        /// and Save and IsModified invert it back.
        /// </summary>
        private bool showAlwaysExecutionLog;
        /// <summary>
        /// Ordered list of display-name property names. The same instance is exposed through
        /// DisplayNameProperties, so whatever callers put in it is what Save writes out.
        /// </summary>
        private List<string> displayNameProperties;

        // Nested settings
        private WebInterfaceGridViewSettings gridSettings;
        /// <summary>
        /// Each nested settings reference is created once in the constructor and never replaced, so
        /// the getters below return the same object for the life of this instance.
        /// </summary>
        private WebInterfaceObjectTypesSettings objectTypesSettings;
        private WebInterfaceOperationsSettings operationsSettings;
        private WebInterfaceBrowseActiveDirectorySettings browseSettings;
        private WebInterfaceHomeComponentSettings homeComponent;
        private WebInterfaceSearchComponentSettings searchComponent;
        private WebInterfaceReportsComponentSettings reportsComponent;
        private WebInterfacePasswordSelfServiceComponentSettings passwordSelfServiceComponent;
        /// <summary>
        /// These eight share the generic WebInterfaceComponentSettings type. They are told apart
        /// only by the component the ConfigurationObject setter gives each of them.
        /// </summary>
        private WebInterfaceComponentSettings favoritesComponent;
        private WebInterfaceComponentSettings basketComponent;
        private WebInterfaceComponentSettings myPropertiesComponent;
        private WebInterfaceComponentSettings myTeamComponent;
        private WebInterfaceComponentSettings myDepartmentComponent;
        private WebInterfaceComponentSettings myManagedObjectsComponent;
        private WebInterfaceComponentSettings approvalsComponent;
        private WebInterfaceComponentSettings mySettingsComponent;
        /// <summary>
        /// Attached to the section's PasswordManagementSettings element, which is separate from the
        /// password self-service component above.
        /// </summary>
        private WebInterfacePasswordManagementSettings passwordManagementSettings;
        private WebInterfaceBrandableSettings brandableSettings;
        /// <summary>
        /// Receives the whole section rather than one part of it, as do operationsSettings and
        /// SigninSettings.PageSubHeader.
        /// </summary>
        private WebInterfacePageFooterSettings pageFooterSettings;
        /// <summary>
        /// Attached to DirectoryGridView.UserPhotos, a child of the same element gridSettings uses,
        /// so both edit parts of one subtree.
        /// </summary>
        private WebInterfaceUserPhotosSettings userPhotosSettings;
        #endregion

        #region Construction
        /// <summary>
        /// Every nested object gets the same configurationType, but none is attached to
        /// configuration yet. Until ConfigurationObject is set, Load, Save and IsModified fail
        /// their section check.
        /// </summary>
        public WebInterfaceConfigurationSettings( string configurationType )
            : base( configurationType )
        {
            gridSettings = new WebInterfaceGridViewSettings( configurationType );
            objectTypesSettings = new WebInterfaceObjectTypesSettings( configurationType );
            operationsSettings = new WebInterfaceOperationsSettings( configurationType );
            browseSettings = new WebInterfaceBrowseActiveDirectorySettings( configurationType );
            homeComponent = new WebInterfaceHomeComponentSettings( configurationType );
            searchComponent = new WebInterfaceSearchComponentSettings( configurationType );
            reportsComponent = new WebInterfaceReportsComponentSettings( configurationType );
            passwordSelfServiceComponent = new WebInterfacePasswordSelfServiceComponentSettings( configurationType );
            favoritesComponent = new WebInterfaceComponentSettings( configurationType );
            basketComponent = new WebInterfaceComponentSettings( configurationType );
            myPropertiesComponent = new WebInterfaceComponentSettings( configurationType );
            myTeamComponent = new WebInterfaceComponentSettings( configurationType );
            myDepartmentComponent = new WebInterfaceComponentSettings( configurationType );
            myManagedObjectsComponent = new WebInterfaceComponentSettings( configurationType );
            approvalsComponent = new WebInterfaceComponentSettings( configurationType );
            mySettingsComponent = new WebInterfaceComponentSettings( configurationType );
            passwordManagementSettings = new WebInterfacePasswordManagementSettings( configurationType );
            brandableSettings = new WebInterfaceBrandableSettings( configurationType );
            pageFooterSettings = new WebInterfacePageFooterSettings( configurationType );
            userPhotosSettings = new WebInterfaceUserPhotosSettings( configurationType );
            displayNameProperties = new List<string>();
            // These five are held in auto-properties with private setters rather than fields. They
            // are treated like the other nested settings in Load, Save and IsModified.
            SigninSettings = new WebInterfaceSigninSettings( configurationType );
            AutoLogon = new WebInterfaceAutoLogonSettings( configurationType );
            BruteForceProtection = new WebInterfaceBruteForceProtectionSettings( configurationType );
            SupportLinkSettings = new WebInterfaceLinkSettings( configurationType );
            HelpLinkSettings = new WebInterfaceLinkSettings( configurationType );
        }
        #endregion

        #region Operations
        #region Accept\Commit
        /// <summary>
        /// Load configuration settings (Accept operation).
        /// </summary>
        /// <exception cref="InvalidOperationException"><c>InvalidOperationException</c>.</exception>
        public override void Load()
        {
            // Load needs an attached section and does not create one.
            ExceptionThrowHelper.ThrowIfConfigElementIsNull( this.section );

            // Writes to the shared manager singleton on every Load. The section's set id is stored
            // under this instance's ConfigurationType key, replacing any earlier value for that
            // key.
            WebInterfaceConfigurationManager.Instance.ConfigurationSetIds[ConfigurationType] = this.section.ConfigurationSetId;
            this.displayBrowseControls = this.section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseControlsOnNavigationPanel;
            this.displayBrowseActiveDirectoryNode = this.section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseActiveDirectoryNode;
            this.displayBrowseBusinessUnitsNode = this.section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseBusinessUnitsNode;
            // The section stores the negated flag. For example,
            // DoNotShowExecutionLogForSucceededOperation = true loads as showAlwaysExecutionLog =
            // false.
            this.showAlwaysExecutionLog = !this.section.DoNotShowExecutionLogForSucceededOperation;
            // Buffered so that Save writes the set id back to the section.
            this.ConfigurationSetId = this.section.ConfigurationSetId;
            this.UseMyPropertiesPageAsDefault = this.section.UseMyPropertiesPageAsDefault;
            this.AllowIFrameEmbedding = this.section.AllowIFrameEmbedding;

            // The list is cleared first so a repeated Load replaces the entries instead of
            // appending to them. Cast<string> throws InvalidCastException if an entry is not a
            // string.
            this.displayNameProperties.Clear();
            this.displayNameProperties.AddRange( this.section.DisplayNameProperties.Cast<string>().AsEnumerable() );

            // Nested objects load after the own fields. Each one reads from the part of the
            // section it was given when ConfigurationObject was set.
            this.userPhotosSettings.Load();
            this.pageFooterSettings.Load();
            this.objectTypesSettings.Load();
            this.operationsSettings.Load();
            this.browseSettings.Load();
            this.gridSettings.Load();
            this.homeComponent.Load();
            this.searchComponent.Load();
            this.reportsComponent.Load();
            this.passwordSelfServiceComponent.Load();
            this.favoritesComponent.Load();
            this.basketComponent.Load();
            this.myPropertiesComponent.Load();
            this.myTeamComponent.Load();
            this.myDepartmentComponent.Load();
            this.myManagedObjectsComponent.Load();
            this.approvalsComponent.Load();
            this.mySettingsComponent.Load();
            this.passwordManagementSettings.Load();
            this.brandableSettings.Load();
            this.SigninSettings.Load();
            this.AutoLogon.Load();
            this.BruteForceProtection.Load();
            this.SupportLinkSettings.Load();
            this.HelpLinkSettings.Load();
        }


        /// <summary>
        /// Save configuration settings (Commit operation).
        /// </summary>
        /// <exception cref="InvalidOperationException"><c>InvalidOperationException</c>.</exception>
        public override void Save()
        {
            // Save also needs an attached section. Unlike the nested container-selection settings,
            // it never creates one.
            ExceptionThrowHelper.ThrowIfConfigElementIsNull( this.section );

            this.section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseControlsOnNavigationPanel = this.displayBrowseControls;
            this.section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseActiveDirectoryNode = this.displayBrowseActiveDirectoryNode;
            this.section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseBusinessUnitsNode = this.displayBrowseBusinessUnitsNode;
            // Inverts back. ShowAlwaysExecutionLog = true stores
            // DoNotShowExecutionLogForSucceededOperation = false.
            this.section.DoNotShowExecutionLogForSucceededOperation = !this.showAlwaysExecutionLog;
            this.section.ConfigurationSetId = this.ConfigurationSetId;
            this.section.UseMyPropertiesPageAsDefault = this.UseMyPropertiesPageAsDefault;
            this.section.AllowIFrameEmbedding = this.AllowIFrameEmbedding;
            // The section's collection is rebuilt in buffered order, so afterwards its contents
            // and order match displayNameProperties exactly.
            this.section.DisplayNameProperties.Clear();
            foreach( string property in this.displayNameProperties )
            {
                this.section.DisplayNameProperties.Add( property );
            }
            // Each nested Save writes into a part of this same section object, so after this
            // sequence the whole in-memory section tree reflects the buffered state.
            this.userPhotosSettings.Save();
            this.pageFooterSettings.Save();
            this.objectTypesSettings.Save();
            this.operationsSettings.Save();
            this.browseSettings.Save();
            this.gridSettings.Save();
            this.homeComponent.Save();
            this.searchComponent.Save();
            this.reportsComponent.Save();
            this.passwordSelfServiceComponent.Save();
            this.favoritesComponent.Save();
            this.basketComponent.Save();
            this.myPropertiesComponent.Save();
            this.myTeamComponent.Save();
            this.myDepartmentComponent.Save();
            this.myManagedObjectsComponent.Save();
            this.approvalsComponent.Save();
            this.mySettingsComponent.Save();
            this.passwordManagementSettings.Save();
            this.brandableSettings.Save();
            this.SigninSettings.Save();
            this.AutoLogon.Save();
            this.BruteForceProtection.Save();
            this.SupportLinkSettings.Save();
            this.HelpLinkSettings.Save();
        }
        #endregion

        #region Modified
        /// <summary>
        /// Comparison of current and buffered settings.
        /// </summary>
        public override bool IsModified()
        {
            // IsModified also needs an attached section.
            ExceptionThrowHelper.ThrowIfConfigElementIsNull( this.section );
            if( this.section == null )
            {
                throw new InvalidOperationException();
            }

            // Own fields are checked first, each with an early return, before any nested object is
            // asked.
            if( this.section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseControlsOnNavigationPanel != this.displayBrowseControls
                || this.section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseActiveDirectoryNode != this.displayBrowseActiveDirectoryNode
                || this.section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings.DisplayBrowseBusinessUnitsNode != this.displayBrowseBusinessUnitsNode )
            {
                return true;
            }

            // Equality means a change, because the two values have opposite senses. A section
            // value of true loads as false here, so finding true on both sides shows the flag was
            // set to true afterwards.
            if( this.section.DoNotShowExecutionLogForSucceededOperation == this.showAlwaysExecutionLog )
            {
                return true;
            }

            if( this.section.UseMyPropertiesPageAsDefault != this.UseMyPropertiesPageAsDefault )
            {
                return true;
            }

            if( this.section.AllowIFrameEmbedding != this.AllowIFrameEmbedding )
            {
                return true;
            }

            // SequenceEqual checks order and uses case-sensitive string equality. A buffer of
            // ["cn","sn"] against a section of ["sn","cn"] counts as modified, and so does "CN"
            // against "cn".
            if( !this.displayNameProperties.SequenceEqual( this.section.DisplayNameProperties.Cast<string>().AsEnumerable() ) )
            {
                return true;
            }

            // Nested objects are consulted only when every own field matches.
            if( IsModifiedOther() )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Comparison of nested sections (current and buffered settings).
        /// </summary>
        private bool IsModifiedOther()
        {
            // Each delegate is bound to the nested instance that exists now. Any calls them in
            // array order and stops at the first true, so if userPhotosSettings reports a change,
            // the other 24 are not called.
            var modifiedActions = new[]
                                  {
                                      new Func<bool>( this.userPhotosSettings.IsModified ),
                                      new Func<bool>( this.pageFooterSettings.IsModified ),

                                      new Func<bool>( this.objectTypesSettings.IsModified ),
                                      new Func<bool>( this.operationsSettings.IsModified ),
                                      new Func<bool>( this.browseSettings.IsModified ),
                                      new Func<bool>( this.gridSettings.IsModified ),

                                      new Func<bool>( this.homeComponent.IsModified ),
                                      new Func<bool>( this.searchComponent.IsModified ),
                                      new Func<bool>( this.reportsComponent.IsModified ),
                                      new Func<bool>( this.passwordSelfServiceComponent.IsModified ),
                                      new Func<bool>( this.favoritesComponent.IsModified ),
                                      new Func<bool>( this.basketComponent.IsModified ),
                                      new Func<bool>( this.myPropertiesComponent.IsModified ),
                                      new Func<bool>( this.myTeamComponent.IsModified ),
                                      new Func<bool>( this.myDepartmentComponent.IsModified ),
                                      new Func<bool>( this.myManagedObjectsComponent.IsModified ),
                                      new Func<bool>( this.approvalsComponent.IsModified ),
                                      new Func<bool>( this.mySettingsComponent.IsModified ),
                                      new Func<bool>( this.passwordManagementSettings.IsModified ),
                                      new Func<bool>( this.brandableSettings.IsModified ),
                                      new Func<bool>( this.SigninSettings.IsModified ),
                                      new Func<bool>( this.AutoLogon.IsModified ),
                                      new Func<bool>( this.BruteForceProtection.IsModified ),
                                      new Func<bool>( this.SupportLinkSettings.IsModified ),
                                      new Func<bool>( this.HelpLinkSettings.IsModified )
                                  };

            // If current settings differs from buffered
            if( modifiedActions.Any( a => a() ) )
            {
                // Return true
                return true;
            }

            // Else return false
            return false;
        }
        #endregion

        /// <summary>
        /// Copying.
        /// </summary>
        /// <param name="copy">copying object</param>
        public override void CopyTo( object copy )
        {
        }
        #endregion

        #region Properties
        #region Impl
        /// <summary>
        /// Configuration object (WebInterfaceSection).
        /// </summary>
        /// <exception cref="InvalidOperationException"><c>InvalidOperationException</c></exception>
        public override object ConfigurationObject
        {
            // Returns the attached section, or null before the setter has run.
            get { return this.section; }
            set
            {
                // A value of the wrong type becomes null here, so the section field is cleared
                // before the error is raised. The throw after the helper ensures the setter never
                // goes on with a null section.
                this.section = value as WebInterfaceSection;
                if( this.section == null )
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException( typeof( WebInterfaceSection ) );
                    throw new InvalidOperationException();
                }

                // Every nested object is pointed at its own part of the section. Later Load, Save
                // and IsModified calls on them read and write through these references.
                this.objectTypesSettings.ConfigurationObject = this.section.ManageActiveDirectorySettings.ObjectTypes;
                this.operationsSettings.ConfigurationObject = this.section;

                this.browseSettings.ConfigurationObject = this.section.ManageActiveDirectorySettings.BrowseActiveDirectorySettings;
                this.gridSettings.ConfigurationObject = this.section.DirectoryGridView;
                this.homeComponent.ConfigurationObject = this.section.HomeComponent;
                this.searchComponent.ConfigurationObject = this.section.SearchComponent;
                this.reportsComponent.ConfigurationObject = this.section.ReportsComponent;
                this.passwordSelfServiceComponent.ConfigurationObject = this.section.PasswordSelfServiceComponent;

                this.favoritesComponent.ConfigurationObject = this.section.MyFavoritesComponent;
                this.basketComponent.ConfigurationObject = this.section.BasketComponent;
                this.myPropertiesComponent.ConfigurationObject = this.section.MyPropertiesComponent;
                this.myTeamComponent.ConfigurationObject = this.section.MyTeamComponent;
                this.myDepartmentComponent.ConfigurationObject = this.section.MyDepartmentComponent;
                this.myManagedObjectsComponent.ConfigurationObject = this.section.MyManagedObjectsComponent;
                this.approvalsComponent.ConfigurationObject = this.section.ApprovalsComponent;
                this.mySettingsComponent.ConfigurationObject = this.section.MySettingsComponent;
                this.passwordManagementSettings.ConfigurationObject = this.section.PasswordManagementSettings;

                this.brandableSettings.ConfigurationObject = this.section.BrandableUIElement;
                this.pageFooterSettings.ConfigurationObject = this.section;
                // Reached through DirectoryGridView, the same element given to gridSettings above.
                this.userPhotosSettings.ConfigurationObject = this.section.DirectoryGridView.UserPhotos;

                // SigninSettings gets SignInOptions, and its PageSubHeader then gets the whole
                // section. Because that assignment comes second, the whole-section binding is the
                // last one set on PageSubHeader here.
                this.SigninSettings.ConfigurationObject = this.section.SignInOptions;
                this.SigninSettings.PageSubHeader.ConfigurationObject = this.section;
                this.AutoLogon.ConfigurationObject = this.section.AutoLogon;
                this.BruteForceProtection.ConfigurationObject = this.section.BruteForceProtection;
                this.SupportLinkSettings.ConfigurationObject = this.section.SupportLink;
                this.HelpLinkSettings.ConfigurationObject = this.section.HelpLink;
            }
        }


        /// <summary>
        /// Sets default configuration.
        /// </summary>
        public override object DefaultConfigurationObject
        {
            set
            {
                // The default section is only checked and passed on. No field of this class keeps
                // it.
                var webInterfaceSection = value as WebInterfaceSection;
                if( webInterfaceSection == null )
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException( typeof( WebInterfaceSection ) );
                    throw new InvalidOperationException();
                }
                

                // Mirrors the ConfigurationObject setter: each nested object gets the matching
                // part of the default section.
                this.objectTypesSettings.DefaultConfigurationObject = webInterfaceSection.ManageActiveDirectorySettings.ObjectTypes;
                this.operationsSettings.DefaultConfigurationObject = webInterfaceSection;

                this.browseSettings.DefaultConfigurationObject = webInterfaceSection.ManageActiveDirectorySettings.BrowseActiveDirectorySettings;
                this.gridSettings.DefaultConfigurationObject = webInterfaceSection.DirectoryGridView;
                this.homeComponent.DefaultConfigurationObject = webInterfaceSection.HomeComponent;
                this.searchComponent.DefaultConfigurationObject = webInterfaceSection.SearchComponent;
                this.reportsComponent.DefaultConfigurationObject = webInterfaceSection.ReportsComponent;
                this.passwordSelfServiceComponent.DefaultConfigurationObject = webInterfaceSection.PasswordSelfServiceComponent;

                this.favoritesComponent.DefaultConfigurationObject = webInterfaceSection.MyFavoritesComponent;
                this.basketComponent.DefaultConfigurationObject = webInterfaceSection.BasketComponent;
                this.myPropertiesComponent.DefaultConfigurationObject = webInterfaceSection.MyPropertiesComponent;
                this.myTeamComponent.DefaultConfigurationObject = webInterfaceSection.MyTeamComponent;
                this.myDepartmentComponent.DefaultConfigurationObject = webInterfaceSection.MyDepartmentComponent;
                this.myManagedObjectsComponent.DefaultConfigurationObject = webInterfaceSection.MyManagedObjectsComponent;
                this.approvalsComponent.DefaultConfigurationObject = webInterfaceSection.ApprovalsComponent;
                this.mySettingsComponent.DefaultConfigurationObject = webInterfaceSection.MySettingsComponent;
                this.passwordManagementSettings.DefaultConfigurationObject = webInterfaceSection.PasswordManagementSettings;

                this.brandableSettings.DefaultConfigurationObject = webInterfaceSection.BrandableUIElement;
                this.pageFooterSettings.DefaultConfigurationObject = webInterfaceSection;
                this.userPhotosSettings.DefaultConfigurationObject = webInterfaceSection.DirectoryGridView.UserPhotos;

                // As in the ConfigurationObject setter, PageSubHeader receives the whole section.
                this.SigninSettings.PageSubHeader.DefaultConfigurationObject = webInterfaceSection;
                this.AutoLogon.DefaultConfigurationObject = webInterfaceSection.AutoLogon;
                this.BruteForceProtection.DefaultConfigurationObject = webInterfaceSection.BruteForceProtection;
                this.SupportLinkSettings.DefaultConfigurationObject = webInterfaceSection.SupportLink;
                this.HelpLinkSettings.DefaultConfigurationObject = webInterfaceSection.HelpLink;
                // The base class receives the raw value last, after every nested object has been
                // given its default.
                base.DefaultConfigurationObject = value;

            }
        }
        #endregion

        /// <summary>
        /// Configuration set identifier.
        /// </summary>
        public string ConfigurationSetId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the allow i frame embedding.
        /// </summary>
        /// <value><c>true</c> if the allow i frame embedding; otherwise, <c>false</c>.</value>
        public bool AllowIFrameEmbedding { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the "My Properties" page is used as the default page.
        /// </summary>
        /// <value><c>true</c> if the "My Properties" page is used as the default page; otherwise, <c>false</c>.</value>
        public bool UseMyPropertiesPageAsDefault { get; set; }

        /// <summary>
        /// Grid general options.
        /// </summary>
        public WebInterfaceGridViewSettings GridSettings
        {
            // Returns the instance created in the constructor. Edits made through it are saved by
            // this object's Save.
            get { return this.gridSettings; }
        }

        /// <summary>
        /// Object types settings.
        /// </summary>
        public WebInterfaceObjectTypesSettings ObjectTypesSettings
        {
            get { return this.objectTypesSettings; }
        }

        /// <summary>
        /// Operations settings.
        /// </summary>
        public WebInterfaceOperationsSettings OperationsSettings
        {
            get { return this.operationsSettings; }
        }

        /// <summary>
        /// Browse Active Directory settings.
        /// </summary>
        public WebInterfaceBrowseActiveDirectorySettings BrowseADSettings
        {
            // The same element feeds this object and the three browse flags held in this class.
            // Both write to it during Save.
            get { return this.browseSettings; }
        }

        /// <summary>
        /// Home component settings.
        /// </summary>
        public WebInterfaceHomeComponentSettings HomeComponent
        {
            get { return this.homeComponent; }
        }

        /// <summary>
        /// Search component settings.
        /// </summary>
        public WebInterfaceSearchComponentSettings SearchComponent
        {
            get { return this.searchComponent; }
        }

        /// <summary>
        /// Reports component settings.
        /// </summary>
        public WebInterfaceReportsComponentSettings ReportsComponent
        {
            get { return this.reportsComponent; }
        }

        /// <summary>
        /// Password self-service component settings.
        /// </summary>
        public WebInterfacePasswordSelfServiceComponentSettings PasswordSelfService
        {
            get { return this.passwordSelfServiceComponent; }
        }

        /// <summary>
        /// My Favorites component settings.
        /// </summary>
        public WebInterfaceComponentSettings MyFavoritesComponent
        {
            get { return this.favoritesComponent; }
        }

        /// <summary>
        /// Basket component settings.
        /// </summary>
        public WebInterfaceComponentSettings BasketComponent
        {
            get { return this.basketComponent; }
        }

        /// <summary>
        /// My Properties component settings.
        /// </summary>
        public WebInterfaceComponentSettings MyPropertiesComponent
        {
            get { return this.myPropertiesComponent; }
        }

        /// <summary>
        /// My Team component settings.
        /// </summary>
        public WebInterfaceComponentSettings MyTeamComponent
        {
            get { return this.myTeamComponent; }
        }

        /// <summary>
        /// My Department component settings.
        /// </summary>
        public WebInterfaceComponentSettings MyDepartmentComponent
        {
            get { return this.myDepartmentComponent; }
        }

        /// <summary>
        /// My Managed Objects component settings.
        /// </summary>
        public WebInterfaceComponentSettings MyManagedObjectsComponent
        {
            get { return this.myManagedObjectsComponent; }
        }

        /// <summary>
        /// Approvals component settings.
        /// </summary>
        public WebInterfaceComponentSettings ApprovalsComponent
        {
            get { return this.approvalsComponent; }
        }

        /// <summary>
        /// My Settings component settings.
        /// </summary>
        public WebInterfaceComponentSettings MySettingsComponent
        {
            get { return this.mySettingsComponent; }
        }

        /// <summary>
        /// Password Management settings.
        /// </summary>
        public WebInterfacePasswordManagementSettings PasswordManagement
        {
            get { return this.passwordManagementSettings; }
        }

        /// <summary>
        /// Web page interface customization settings. 
        /// </summary>
        public WebInterfaceBrandableSettings BrandableSettings
        {
            get { return this.brandableSettings; }
        }

        /// <summary>
        /// Display browse controls on the navigation panel.
        /// </summary>
        public bool DisplayBrowseControls
        {
            // Changes only the buffer. The section is updated on the next Save.
            get { return this.displayBrowseControls; }
            set { this.displayBrowseControls = value; }
        }

        /// <summary>
        /// Display 'Active Directory' node in browse directory tree.
        /// </summary>
        public bool DisplayBrowseActiveDirectoryNode
        {
            get { return this.displayBrowseActiveDirectoryNode; }
            set { this.displayBrowseActiveDirectoryNode = value; }
        }

        /// <summary>
        /// Display 'Business Units' node in browse directory tree.
        /// </summary>
        public bool DisplayBrowseBusinessUnitsNode
        {
            get { return this.displayBrowseBusinessUnitsNode; }
            set { this.displayBrowseBusinessUnitsNode = value; }
        }

        /// <summary>
        /// Always show execution log, also for succeeded operation.
        /// </summary>
        public bool ShowAlwaysExecutionLog
        {
            // Exposes the buffered value in its positive sense, the opposite of the section's
            // DoNotShowExecutionLogForSucceededOperation.
            get { return this.showAlwaysExecutionLog; }
            set { this.showAlwaysExecutionLog = value; }
        }

        /// <summary>
        /// Page footer settings.
        /// </summary>
        public WebInterfacePageFooterSettings PageFooter
        {
            get { return this.pageFooterSettings; }
        }

        /// <summary>
        /// Gets the user photos settings.
        /// </summary>
        /// <value>The user photos settings.</value>
        public WebInterfaceUserPhotosSettings UserPhotos
        {
            get { return this.userPhotosSettings; }
        }

        /// <summary>
        /// Sign in settings.
        /// </summary>
        public WebInterfaceSigninSettings SigninSettings { get; private set; }

        /// <summary>
        /// Auto logon settings.
        /// </summary>
        public WebInterfaceAutoLogonSettings AutoLogon { get; private set; }

        /// <summary>
        /// Brute force protection settings.
        /// </summary>
        public WebInterfaceBruteForceProtectionSettings BruteForceProtection { get; private set; }

        /// <summary>
        /// Gets the support link settings.
        /// </summary>
        public WebInterfaceLinkSettings SupportLinkSettings { get; private set; }

        /// <summary>
        /// Gets the help link settings.
        /// </summary>
        public WebInterfaceLinkSettings HelpLinkSettings { get; private set; }

        ///<summary>
        /// Gets the display name properties.
        ///</summary>
        ///<value>The display name properties.</value>
        public IList<string> DisplayNameProperties
        {
            // Returns the live buffer rather than a copy. Adding, removing or reordering entries
            // here changes what IsModified compares and what Save writes.
            get { return this.displayNameProperties; }
        }
        #endregion
    }
}
