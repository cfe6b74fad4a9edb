using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Parameter for DN properties.
	/// </summary>
	public class DirectoryPropertiesSectionItemDNParams : DirectoryPropertiesSectionItemParams
	{
		private readonly bool selectUnderBaseContainerEnabled;
		/// <summary>
		/// May be null when no default container is defined. It is stored as given, without
		/// validation.
		/// </summary>
		private DirectoryObjectReference baseContainer;
		private readonly bool selectSpecifiedObjectTypesEnabled;
		private readonly bool selectEnabledUsersEnabled;
		private readonly bool selectDisabledUsersEnabled;
		private readonly bool selectSecurityGroupsEnabled;
		private readonly bool selectDistributionGroupsEnabled;
		private readonly bool selectContactsEnabled;
		private readonly bool selectComputersEnabled;
		/// <summary>
		/// Holds only non-empty names. It is never null, even when the constructor was passed null.
		/// </summary>
		private ReadOnlyCollection<string> objectTypes;
		private readonly bool ldapFilterEnabled;
		/// <summary>
		/// Stored as given and may be null. It is kept separately from ldapFilterEnabled, and no
		/// check ties the two together.
		/// </summary>
		private readonly string ldapFilter;
		private readonly bool autoStartSearchEnabled;
		private readonly ColumnSettingsCustomization columnsCustomization;

		/// <summary>
		/// Initializes a new instance of <see cref="DirectoryPropertiesSectionItemDNParams"/> class.
		/// </summary>
		/// <param name="selectUnderBaseContainerEnabled">Whether it is allowed to specify a search base container.</param>
		/// <param name="baseContainer">The default search base container. Can be null.</param>
		/// <param name="selectSpecifiedObjectTypesEnabled">Whether it is allowed to limit the searched objects by types.</param>
		/// <param name="selectEnabledUsersEnabled">Whether it is allowed to select enabled users.</param>
		/// <param name="selectDisabledUsersEnabled">Whether it is allowed to select disabled users.</param>
		/// <param name="selectSecurityGroupsEnabled">Whether it is allowed to select security groups.</param>
		/// <param name="selectDistributionGroupsEnabled">Whether it is allowed to select distribution groups.</param>
		/// <param name="selectContactsEnabled">Whether it is allowed to select contacts.</param>
		/// <param name="selectComputersEnabled">Whether it is allowed to select computers.</param>
		/// <param name="objectTypes">LDAP object types names to search for.</param>
		/// <param name="ldapFilterEnabled">A value that indicates if the built-in LDAP filter builder is enabled.</param>
		/// <param name="ldapFilter">LPAP filter to be applied while searching.</param>
		/// <param name="autoStartSearchEnabled">A value that indicates if auto starting search is enabled.</param>
		/// <param name="columnsCustomization">Column settings customization.</param>
		public DirectoryPropertiesSectionItemDNParams(bool selectUnderBaseContainerEnabled,
			DirectoryObjectReference baseContainer, bool selectSpecifiedObjectTypesEnabled,
			bool selectEnabledUsersEnabled, bool selectDisabledUsersEnabled,
			bool selectSecurityGroupsEnabled, bool selectDistributionGroupsEnabled, bool selectContactsEnabled,
			bool selectComputersEnabled, string[] objectTypes, bool ldapFilterEnabled, string ldapFilter,
			bool autoStartSearchEnabled, ColumnSettingsCustomization columnsCustomization)
		{
			// The flags are stored independently. Nothing enforces a relation between
			// selectSpecifiedObjectTypesEnabled and the per-type flags.
			this.selectUnderBaseContainerEnabled = selectUnderBaseContainerEnabled;
			this.baseContainer = baseContainer;
			this.selectSpecifiedObjectTypesEnabled = selectSpecifiedObjectTypesEnabled;
			this.selectEnabledUsersEnabled = selectEnabledUsersEnabled;
			this.selectDisabledUsersEnabled = selectDisabledUsersEnabled;
			this.selectSecurityGroupsEnabled = selectSecurityGroupsEnabled;
			this.selectDistributionGroupsEnabled = selectDistributionGroupsEnabled;
			this.selectContactsEnabled = selectContactsEnabled;
			this.selectComputersEnabled = selectComputersEnabled;

			// The names are copied into a new list, so later changes to the caller's array do not
			// affect ObjectTypes.
			var objectTypesList = new List<string>();
			if (objectTypes != null)
				foreach (var objectType in objectTypes)
				{
					// Null and empty names are dropped. For example, { "user", "", null, "group" }
					// gives { "user", "group" }. Duplicates are kept, and the original order is
					// preserved.
					if (!String.IsNullOrEmpty(objectType))
						objectTypesList.Add(objectType);
				}

			this.objectTypes = new ReadOnlyCollection<string>(objectTypesList);
			this.ldapFilterEnabled = ldapFilterEnabled;
			this.ldapFilter = ldapFilter;
			this.autoStartSearchEnabled = autoStartSearchEnabled;
			this.columnsCustomization = columnsCustomization;
		}

		/// <summary>
		/// Gets type of the parameters.
		/// </summary>
		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			// Must match the id that DirectoryPropertyParametersJsonConverter maps back to this
			// class. Subclasses override this value.
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsDN; }
		}

		/// <summary>
		/// Gets a value that indicates whether it is allowed to specify a search base container.
		/// </summary>
		public bool SelectUnderBaseContainerEnabled
		{
			get { return selectUnderBaseContainerEnabled; }
		}

		/// <summary>
		/// Gets the default search base container, or null if the default container is not defined.
		/// </summary>
		public DirectoryObjectReference BaseContainer
		{
			get { return baseContainer; }
		}

		/// <summary>
		/// Gets a value that indicates whether it is allowed to limit the searched objects by types.
		/// </summary>
		public bool SelectSpecifiedObjectTypesEnabled
		{
			get { return selectSpecifiedObjectTypesEnabled; }
		}
		/// <summary>
		/// Gets a value that indicates whether it is allowed to select enabled users.
		/// </summary>
		public bool SelectEnabledUsersEnabled
		{
			get { return selectEnabledUsersEnabled; }
		}

		/// <summary>
		/// Gets a value that indicates whether it is allowed to select disabled users.
		/// </summary>
		public bool SelectDisabledUsersEnabled
		{
			get { return selectDisabledUsersEnabled; }
		}

		/// <summary>
		/// Gets a value that indicates whether it is allowed to select security groups.
		/// </summary>
		public bool SelectSecurityGroupsEnabled
		{
			get { return selectSecurityGroupsEnabled; }
		}

		/// <summary>
		/// Gets a value that indicates whether it is allowed to select distribution groups.
		/// </summary>
		public bool SelectDistributionGroupsEnabled
		{
			get { return selectDistributionGroupsEnabled; }
		}

		/// <summary>
		/// Gets a value that indicates whether it is allowed to select contacts.
		/// </summary>
		public bool SelectContactsEnabled
		{
			get { return selectContactsEnabled; }
		}

		/// <summary>
		/// Gets a value that indicates whether it is allowed to select computers.
		/// </summary>
		public bool SelectComputersEnabled
		{
			get { return selectComputersEnabled; }
		}

		/// <summary>
		/// Gets LDAP object types names to search for.
		/// </summary>
		public ReadOnlyCollection<string> ObjectTypes
		{
			get { return objectTypes; }
		}

		/// <summary>
		/// Gets a value that indicates whether the built-in LDAP filter builder is enabled.
		/// </summary>
		public bool LdapFilterEnabled
		{
			get
			{
				return ldapFilterEnabled;
			}
		}

		/// <summary>
		/// Gets LDAP filter to be applied while searching. Can be null.
		/// </summary>
		public string LdapFilter
		{
			get
			{
				return ldapFilter;
			}
		}

		/// <summary>
		/// Gets a value that indicates whether auto starting search is enabled.
		/// </summary>
		public bool AutoStartSearchEnabled
		{
			get
			{
				return autoStartSearchEnabled;
			}
		}

		/// <summary>
		/// May be null, since the constructor accepts it without a check.
		/// </summary>
		public ColumnSettingsCustomization ColumnsCustomization
		{
			get
			{
				return columnsCustomization;
			}
		}
	}
}
