using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	///<summary>Controls which containers can be selected as a target for an action.</summary>	
	public class TargetContainerSelection
	{
		/// <summary>
		/// Unlike the action classes, this class validates nothing; every reference argument may be
		/// null.
		/// </summary>
		private readonly bool rootContainerEnabled;
		private DirectoryObjectReference rootContainer;
		private readonly bool excludeRootContainerSelectionEnabled;
		private readonly bool defaultContainerEnabled;
		private DirectoryObjectReference defaultContainer;
		private readonly bool defaultContainerForceUseEnabled;
        private readonly bool selectOnlyOrganizationalUnitsEnabled;
		/// <summary>
		/// When ldapFilterEnabled is false, ldapFilter and autoStartSearchEnabled are to be
		/// ignored; they are still stored as given.
		/// </summary>
		private readonly bool ldapFilterEnabled;
		private readonly string ldapFilter;
		private readonly bool autoStartSearchEnabled;
        /// <summary>
        /// May be null; by default only the name column is used for search results.
        /// </summary>
        private readonly ColumnSettingsCustomization columnsCustomization;

		/// <summary>Initializes a new instance of the <see cref="TargetContainerSelection"/> class.</summary>
		/// <param name="rootContainerEnabled">Determines whether the administrator can manually specify the root container
		/// where to search objects.</param>
		/// <param name="rootContainer">The default root container.</param>
		/// <param name="defaultContainerEnabled">Determines whether the administrator can manually specify the default target container.</param>
		/// <param name="defaultContainer">The default target container.</param>
		/// <param name="defaultContainerForceUseEnabled">Determines whether the administrator can select another default container or the
		/// default container is strict and cannot be changed.</param>
		/// <param name="selectOnlyOrganizationalUnitsEnabled">Determines whether only organizational units can be selected as a target container.</param>
		/// <param name="ldapFilterEnabled">Determines whether an additional LDAP filter to search target containers is applied. 
		/// If this property is <c>false</c>, <paramref name="ldapFilter"/> and <paramref name="autoStartSearchEnabled"/> properties are ignored.</param>
		/// <param name="ldapFilter">LDAP filter for search target objects.</param>
		/// <param name="autoStartSearchEnabled">Determines whether the search is automatically started after the form loads.</param>
		/// <param name="excludeRootContainerSelectionEnabled">Determines whether a root container itself can be selected as a target of an action.</param>
		/// <param name="columnsCustomization">Customization of columns used to display containers in search results. By default,
		/// only the name column is used.</param>
        public TargetContainerSelection(bool rootContainerEnabled, DirectoryObjectReference rootContainer,
			bool defaultContainerEnabled, DirectoryObjectReference defaultContainer, bool defaultContainerForceUseEnabled,
			bool selectOnlyOrganizationalUnitsEnabled, bool ldapFilterEnabled, string ldapFilter, bool autoStartSearchEnabled,
            bool excludeRootContainerSelectionEnabled, ColumnSettingsCustomization columnsCustomization)
		{
			// All values are stored without checks. For example, rootContainerEnabled can be true
			// with a null rootContainer.
			this.rootContainerEnabled = rootContainerEnabled;
			this.rootContainer = rootContainer;
			// Assigned out of parameter order; excludeRootContainerSelectionEnabled is the
			// second-to-last constructor parameter, so keep calls aligned by position.
			this.excludeRootContainerSelectionEnabled = excludeRootContainerSelectionEnabled;
			this.defaultContainerEnabled = defaultContainerEnabled;
			this.defaultContainer = defaultContainer;
			// Stored independently of defaultContainerEnabled and defaultContainer; nothing here
			// enforces that a default container exists when this is true.
			this.defaultContainerForceUseEnabled = defaultContainerForceUseEnabled;
			this.selectOnlyOrganizationalUnitsEnabled = selectOnlyOrganizationalUnitsEnabled;
			this.ldapFilterEnabled = ldapFilterEnabled;
			// Kept even when the filter is disabled; readers should check LdapFilterEnabled before
			// applying it.
			this.ldapFilter = ldapFilter;
			this.autoStartSearchEnabled = autoStartSearchEnabled;
            // No default is substituted for null here, unlike the collection wrappers in
            // FormCustomization and ActionGroup.
            this.columnsCustomization = columnsCustomization;
		}

		/// <summary>Gets a value indicating whether the administrator can manually specify the root container where to search objects.</summary>
		public bool RootContainerEnabled
		{
			get { return rootContainerEnabled; }
		}

		/// <summary>Gets the default root container.</summary>
		public DirectoryObjectReference RootContainer
		{
			get { return rootContainer; }
		}

		/// <summary>Gets a value indicating whether a root container itself can be selected as a target of an action.</summary>
		public bool ExcludeRootContainerSelectionEnabled
		{
            // Exposes the flag exactly as stored. What true means for selecting the root container
            // is left to the code that reads it.
            get { return excludeRootContainerSelectionEnabled; }
		}

		/// <summary>Gets a value indicating whether the administrator can manually specify the default target container.</summary>
		public bool DefaultContainerEnabled
		{
			get { return defaultContainerEnabled; }
		}

		/// <summary>Gets the default target container.</summary>
		public DirectoryObjectReference DefaultContainer
		{
			get { return defaultContainer; }
		}

		/// <summary>Gets a value indicating whether the administrator can select another default container or the default container is strict.</summary>
		public bool DefaultContainerForceUseEnabled
		{
			get { return defaultContainerForceUseEnabled; }
		}

        /// <summary>Gets a value indicating whether containers other then organizational units are filtered out.</summary>
        public bool SelectOnlyOrganizationalUnitsEnabled
		{
			get { return selectOnlyOrganizationalUnitsEnabled; }
		}

		/// <summary>Gets a value indicating whether an additional LDAP filter to search target containers is applied.</summary>		
		public bool LdapFilterEnabled
		{
			get { return ldapFilterEnabled; }
		}

		/// <summary>Gets the LDAP filter of an action.</summary>
		public string LdapFilter
		{
			// May be null or empty, and is returned even when LdapFilterEnabled is false.
			get { return ldapFilter; }
		}

		/// <summary>Gets a value indicating whether the search is automatically started after the form loads.</summary>
		public bool AutoStartSearchEnabled
		{
			// Returned as stored; it is meant to be ignored when LdapFilterEnabled is false.
			get { return autoStartSearchEnabled; }
		}

        /// <summary>
        /// Gets customization of columns used to display containers in search results. By default,
        /// only the name column is used.
        /// </summary>
        public ColumnSettingsCustomization ColumnsCustomization
        {
            // Can return null when no column customization was supplied.
            get { return columnsCustomization; }
        }
	}
}
