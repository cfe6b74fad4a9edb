/*
 * Extends the DN item parameters for the group managed-by parameter type. It adds one flag and,
 * through its flag-taking constructor, a preset of which object kinds can be selected.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;

namespace Daldalio.Adaxes.Management.WebUI.Sections
{
	/// <exclude />
	public class AdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams :
		AdmWebUIDirectoryPropertiesSectionItemDNParams,
		IAdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams
	{
		/// <exclude />
		public AdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams()
		{}

		/// <exclude />
		public AdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams(bool hideManagerCanUpdateMembership)
		{
			this.hideManagerCanUpdateMembership = hideManagerCanUpdateMembership;

			// Limits selection to specified types: enabled and disabled users and both kinds of
			// groups, but not contacts or computers. The parameterless constructor leaves every
			// one of these flags false.
			SelectSpecifiedObjectTypesEnabled = true;
			SelectEnabledUsersEnabled = true;
			SelectDisabledUsersEnabled = true;
			SelectSecurityGroupsEnabled = true;
			SelectDistributionGroupsEnabled = true;
			SelectContactsEnabled = false;
			SelectComputersEnabled = false;
		}

		/// <exclude />
		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_GROUPMANAGEDBY; }
		}

		private bool hideManagerCanUpdateMembership;

		/// <exclude />
		[XmlAttribute("hideManagerCanUpdateMembership")]
		public bool HideManagerCanUpdateMembership
		{
			get { return this.hideManagerCanUpdateMembership; }
			set { this.hideManagerCanUpdateMembership = value; }
		}
	}
}
