/*
 * Parameters for a property that holds a reference to another directory object. They record the
 * limits on what may be picked: a base container, the allowed object kinds, extra object type
 * names and an LDAP filter. They also record whether a search starts automatically, plus column
 * customization. Everything is fixed at construction.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
	using Daldalio.Adaxes.Web.Common.Configuration.Base;
	using Daldalio.Adaxes.Web.Common.Directory;


	public class DirectoryPropertiesSectionItemDNParams :
		DirectoryPropertiesSectionItemParams
	{
		/// <summary>
		/// Each enable flag is stored separately from the value it governs. Nothing ties them
		/// together, so baseContainer and ldapFilter are kept as given even when their flags are
		/// false.
		/// </summary>
		private readonly bool selectUnderBaseContainerEnabled;
		private DirectoryObjectReference baseContainer;
		private readonly bool selectSpecifiedObjectTypesEnabled;
		private readonly bool selectEnabledUsersEnabled;
		private readonly bool selectDisabledUsersEnabled;
		private readonly bool selectSecurityGroupsEnabled;
		private readonly bool selectDistributionGroupsEnabled;
		private readonly bool selectContactsEnabled;
		private readonly bool selectComputersEnabled;
		/// <summary>
		/// Always set and never contains null or empty names; see the constructor.
		/// </summary>
		private ReadOnlyCollection<string> objectTypes;
		private readonly bool ldapFilterEnabled;
		private readonly string ldapFilter;
		private readonly bool autoStartSearchEnabled;
		/// <summary>
		/// May be null; it is stored as given.
		/// </summary>
		private readonly ColumnSettingsCustomization columnsCustomization;


		public DirectoryPropertiesSectionItemDNParams(
			bool selectUnderBaseContainerEnabled,
			DirectoryObjectReference baseContainer,
			bool selectSpecifiedObjectTypesEnabled,
			bool selectEnabledUsersEnabled,
			bool selectDisabledUsersEnabled,
			bool selectSecurityGroupsEnabled,
			bool selectDistributionGroupsEnabled,
			bool selectContactsEnabled,
			bool selectComputersEnabled,
			string[] objectTypes,
			bool ldapFilterEnabled,
			string ldapFilter,
			bool autoStartSearchEnabled,
			ColumnSettingsCustomization columnsCustomization
		)
		{
			this.selectUnderBaseContainerEnabled = selectUnderBaseContainerEnabled;
			this.baseContainer = baseContainer;
			this.selectSpecifiedObjectTypesEnabled = selectSpecifiedObjectTypesEnabled;
			this.selectEnabledUsersEnabled = selectEnabledUsersEnabled;
			this.selectDisabledUsersEnabled = selectDisabledUsersEnabled;
			this.selectSecurityGroupsEnabled = selectSecurityGroupsEnabled;
			this.selectDistributionGroupsEnabled = selectDistributionGroupsEnabled;
			this.selectContactsEnabled = selectContactsEnabled;
			this.selectComputersEnabled = selectComputersEnabled;

			// Drops null and empty names, and copies the rest into a new list so later changes to
			// the caller's array do not show through. For example, {"user", "", null, "group"}
			// gives ["user", "group"], and a null array gives an empty collection.
			var pureObjectTypes = new List<string>();
			if (objectTypes != null)
				foreach (var objectType in objectTypes)
					if (!string.IsNullOrEmpty(objectType))
						pureObjectTypes.Add(objectType);

			this.objectTypes = new ReadOnlyCollection<string>(pureObjectTypes);
			this.ldapFilterEnabled = ldapFilterEnabled;
			this.ldapFilter = ldapFilter;
			this.autoStartSearchEnabled = autoStartSearchEnabled;
			this.columnsCustomization = columnsCustomization;
		}


		/// <summary>
		/// The GroupManagedBy subclass overrides this value. A type check against this class
		/// matches both kinds, so use ParametersType to tell them apart.
		/// </summary>
		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMS_DN; }
		}


		public bool SelectUnderBaseContainerEnabled
		{
			get { return selectUnderBaseContainerEnabled; }
		}


		public DirectoryObjectReference BaseContainer
		{
			get { return baseContainer; }
		}


		public bool SelectSpecifiedObjectTypesEnabled
		{
			get { return selectSpecifiedObjectTypesEnabled; }
		}


		public bool SelectEnabledUsersEnabled
		{
			get { return selectEnabledUsersEnabled; }
		}


		public bool SelectDisabledUsersEnabled
		{
			get { return selectDisabledUsersEnabled; }
		}


		public bool SelectSecurityGroupsEnabled
		{
			get { return selectSecurityGroupsEnabled; }
		}


		public bool SelectDistributionGroupsEnabled
		{
			get { return selectDistributionGroupsEnabled; }
		}


		public bool SelectContactsEnabled
		{
			get { return selectContactsEnabled; }
		}


		public bool SelectComputersEnabled
		{
			get { return selectComputersEnabled; }
		}


		public ReadOnlyCollection<string> ObjectTypes
		{
			get { return objectTypes; }
		}


		public bool LdapFilterEnabled
		{
			get { return ldapFilterEnabled; }
		}


		public string LdapFilter
		{
			get { return ldapFilter; }
		}


		public bool AutoStartSearchEnabled
		{
			get { return autoStartSearchEnabled; }
		}


		public ColumnSettingsCustomization ColumnsCustomization
		{
			get { return columnsCustomization; }
		}
	}
}
