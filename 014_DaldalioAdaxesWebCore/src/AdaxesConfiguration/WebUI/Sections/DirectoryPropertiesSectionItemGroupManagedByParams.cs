using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Parameter for "Manager" properties of groups.
	/// </summary>
	public class DirectoryPropertiesSectionItemGroupManagedByParams : DirectoryPropertiesSectionItemDNParams
	{
		/// <summary>
		/// Adds a single display flag to the DN picker parameters that this class inherits.
		/// </summary>
		private readonly bool hideManagerCanUpdateMembership;

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryPropertiesSectionItemGroupManagedByParams"/> class.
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
		/// <param name="hideManagerCanUpdateMembership">Specifies whether to hide "Group allow manager to update group membership" checkbox.</param>
		public DirectoryPropertiesSectionItemGroupManagedByParams(
			bool selectUnderBaseContainerEnabled,
			DirectoryObjectReference baseContainer, bool selectSpecifiedObjectTypesEnabled,
			bool selectEnabledUsersEnabled, bool selectDisabledUsersEnabled,
			bool selectSecurityGroupsEnabled, bool selectDistributionGroupsEnabled,
			bool selectContactsEnabled, bool selectComputersEnabled, string[] objectTypes,
			bool ldapFilterEnabled, string ldapFilter,
			bool autoStartSearchEnabled, ColumnSettingsCustomization columnsCustomization,
			bool hideManagerCanUpdateMembership)
			: base(selectUnderBaseContainerEnabled, baseContainer, selectSpecifiedObjectTypesEnabled,
			selectEnabledUsersEnabled, selectDisabledUsersEnabled, selectSecurityGroupsEnabled,
			selectDistributionGroupsEnabled, selectContactsEnabled, selectComputersEnabled, objectTypes,
			ldapFilterEnabled, ldapFilter, autoStartSearchEnabled, columnsCustomization)
		{
			this.hideManagerCanUpdateMembership = hideManagerCanUpdateMembership;
		}

		/// <summary>
		/// Gets a type of the parameter.
		/// </summary>
		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			// Overrides the DN id so that the converter restores this subclass and not its base
			// class. If the id were removed, hideManagerCanUpdateMembership would be lost on load.
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsGroupManagedBy; }
		}
		
		/// <summary>
		/// Gets a value that specifies whether to hide "Group allow manager to update group membership" checkbox.
		/// </summary>
		public bool HideManagerCanUpdateMembership
		{
			get
			{
				return hideManagerCanUpdateMembership;
			}
		}

	}
}
