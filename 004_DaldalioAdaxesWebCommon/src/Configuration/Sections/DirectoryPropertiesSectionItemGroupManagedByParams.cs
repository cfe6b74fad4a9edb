/*
 * Parameters for picking a group's manager. They are the DN-picker parameters with one more flag,
 * which controls hiding the option that lets the manager update membership.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
	using Daldalio.Adaxes.Web.Common.Configuration.Base;
	using Daldalio.Adaxes.Web.Common.Directory;


	public class DirectoryPropertiesSectionItemGroupManagedByParams :
		DirectoryPropertiesSectionItemDNParams
	{
		private readonly bool hideManagerCanUpdateMembership;


		/// <summary>
		/// Every DN setting is passed unchanged to the base constructor. Object type names are
		/// therefore filtered the same way: null and empty names are dropped.
		/// </summary>
		public DirectoryPropertiesSectionItemGroupManagedByParams(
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
			ColumnSettingsCustomization columnsCustomization,
			bool hideManagerCanUpdateMembership
		) : base(
			selectUnderBaseContainerEnabled, baseContainer, selectSpecifiedObjectTypesEnabled,
			selectEnabledUsersEnabled, selectDisabledUsersEnabled, selectSecurityGroupsEnabled,
			selectDistributionGroupsEnabled, selectContactsEnabled, selectComputersEnabled,
			objectTypes, ldapFilterEnabled, ldapFilter, autoStartSearchEnabled, columnsCustomization
		)
		{
			this.hideManagerCanUpdateMembership = hideManagerCanUpdateMembership;
		}


		/// <summary>
		/// Replaces the base DN value, so code that switches on ParametersType sees this as its own
		/// kind.
		/// </summary>
		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMS_GROUP_MANAGED_BY; }
		}


		public bool HideManagerCanUpdateMembership
		{
			get { return hideManagerCanUpdateMembership; }
		}
	}
}
