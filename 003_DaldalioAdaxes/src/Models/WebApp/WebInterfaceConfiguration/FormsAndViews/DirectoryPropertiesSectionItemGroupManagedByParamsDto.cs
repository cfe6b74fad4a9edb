/*
 * Managed-by item for a properties section. It fixes Type to ManagedBy and adds the owner types
 * and a flag for hiding the membership-update option.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews
{
	public class DirectoryPropertiesSectionItemGroupManagedByParamsDto :
		DirectoryPropertiesSectionItemDnParamsDto
	{
		public override PropertiesSectionItemType Type
		{
			get { return PropertiesSectionItemType.ManagedBy; }
		}

		public ManagedByParamsOwnersTypes OwnersTypes { get; set; }
		public bool HideManagerCanUpdateMembership { get; set; }
	}
}
