/*
 * Builds the built-in self-service "My Account" form and view configuration, with separate section
 * layouts for on-premises and Azure accounts. The Azure builder returns three section arrays
 * through out parameters: view, modify and rename. The on-premises builder is called the same way.
 * The overriding method then places each pair into the Default and Azure slots of a single
 * ObjectTypeConfigurationDto, and leaves the create form empty.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Backend;
internal partial class SelfServiceWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreator
{
	/// <summary>
	/// Assigns all three out arrays, as the language requires before returning. Each call allocates
	/// new DTO instances, so a caller can change the result without affecting later calls.
	/// </summary>
	private static void CreateFormsAndViewsForMyAccountAzure(
		out DirectoryObjectViewSectionDtoBase[] view,
		out DirectoryObjectViewSectionDtoBase[] modify,
		out DirectoryObjectViewSectionDtoBase[] rename)
	{
		// The view has four sections. Only the contact-info and "other" sections are marked
		// Editable; the general and organization sections are read-only.
		view = [
			new DirectoryPropertiesSectionDto
			{
				// Every section in this file sets Description to null and HiddenByDefault to
				// false, so all sections start visible and have no description text.
				Title = "Configuration.GeneralSectionTitle",
				Description = null,
				HiddenByDefault = false,
				Editable = false,
				Items = [
					new DirectoryPropertiesSectionItemDto { Name = "description" },
					new DirectoryPropertiesSectionItemDto { Name = "userPrincipalName" },
					new DirectoryPropertiesSectionItemDto { Name = "mail" },
					new DirectoryPropertiesSectionItemDto { Name = "wWWHomePage" }
				]
			},
			new DirectoryPropertiesSectionDto
			{
				Title = "Configuration.ContactInfoSectionTitle",
				Description = null,
				HiddenByDefault = false,
				Editable = true,
				Items = [
					new DirectoryPropertiesSectionItemDto { Name = "telephoneNumber" },
					new DirectoryPropertiesSectionItemDto { Name = "mobile" },
					new DirectoryPropertiesSectionItemDto { Name = "facsimileTelephoneNumber" },
					new DirectoryPropertiesSectionItemDto { Name = "wkfield-address" }
				]
			},
			new DirectoryPropertiesSectionDto
			{
				Title = "Configuration.OrganizationSectionTitle",
				Description = null,
				HiddenByDefault = false,
				Editable = false,
				Items = [
					new DirectoryPropertiesSectionItemDto { Name = "title" },
					new DirectoryPropertiesSectionItemDto { Name = "department" },
					new DirectoryPropertiesSectionItemDto { Name = "physicalDeliveryOfficeName" },
					new DirectoryPropertiesSectionItemDto { Name = "company" },
					new DirectoryPropertiesSectionItemDto { Name = "manager" },
					new DirectoryPropertiesSectionItemDto { Name = "employeeType" },
					new DirectoryPropertiesSectionItemDto { Name = "employeeID" },
					new DirectoryPropertiesSectionItemDto { Name = "employeeHireDate" }
				]
			},
			new DirectoryPropertiesSectionDto
			{
				Title = "Configuration.OtherSectionTitle",
				Description = null,
				HiddenByDefault = false,
				Editable = true,
				Items = [
					new DirectoryPropertiesSectionItemDto { Name = "whenCreated" }
				]
			}
		];

		// The modify form lists its own property set rather than reusing the view's. For example,
		// physicalDeliveryOfficeName is read-only under Organization in the view but editable here
		// under General, next to wWWHomePage.
		modify = [
			new DirectoryPropertiesSectionDto
			{
				// Both modify sections are Editable. This section shares a title with the
				// read-only general view section but holds different properties.
				Title = "Configuration.GeneralSectionTitle",
				Description = null,
				HiddenByDefault = false,
				Editable = true,
				Items = [
					new DirectoryPropertiesSectionItemDto { Name = "physicalDeliveryOfficeName" },
					new DirectoryPropertiesSectionItemDto { Name = "wWWHomePage" }
				]
			},
			new DirectoryPropertiesSectionDto
			{
				Title = "Configuration.TelephonesSectionTitle",
				Description = null,
				HiddenByDefault = false,
				Editable = true,
				Items = [
					new DirectoryPropertiesSectionItemDto { Name = "telephoneNumber" },
					new DirectoryPropertiesSectionItemDto { Name = "mobile" },
					new DirectoryPropertiesSectionItemDto { Name = "facsimileTelephoneNumber" }
				]
			}
		];

		// The rename form puts the object name attribute "cn" on its own and groups the
		// name-related attributes separately in the second section.
		rename = [
			new DirectoryPropertiesSectionDto
			{
				// The first section holds only "cn". givenName, sn and userPrincipalName follow in
				// the related-properties section.
				Title = "Configuration.RenameSectionTitle",
				Description = null,
				HiddenByDefault = false,
				Editable = true,
				Items = [
					new DirectoryPropertiesSectionItemDto { Name = "cn" }
				]
			},
			new DirectoryPropertiesSectionDto
			{
				Title = "Configuration.RelatedPropertiesSectionTitle",
				Description = null,
				HiddenByDefault = false,
				Editable = true,
				Items = [
					new DirectoryPropertiesSectionItemDto { Name = "givenName" },
					new DirectoryPropertiesSectionItemDto { Name = "sn" },
					new DirectoryPropertiesSectionItemDto { Name = "userPrincipalName" }
				]
			}
		];
	}

	/// <summary>
	/// Combines the on-premises and Azure layouts for the "adm-WebUIMyAccount" object type, form by
	/// form.
	/// </summary>
	protected override ObjectTypeConfigurationDto CreateFormsAndViewsForMyAccount()
	{
		// These out variables fill the Default slot of each form below.
		CreateFormsAndViewsForMyAccountOnPrem(out var view, out var modify, out var rename);
		// The Azure counterparts fill the Azure slot of the same forms, so each form pairs an
		// on-premises layout with an Azure layout.
		CreateFormsAndViewsForMyAccountAzure(out var viewAzure, out var modifyAzure, out var renameAzure);

		// Navigation links are enabled only for the object view and the modify form. The create
		// form gets empty section arrays for both variants, and the rename form turns links off.
		return new ObjectTypeConfigurationDto
		{
			ObjectType = "adm-WebUIMyAccount",
			ObjectView = new DirectoryObjectViewDto
			{
				Default = new DirectoryObjectViewSettingsDto
				{
					NavigationLinksEnabled = true,
					Sections = view
				},
				Azure = new DirectoryObjectViewSettingsDto
				{
					NavigationLinksEnabled = true,
					Sections = viewAzure
				}
			},
			CreateForm = new DirectoryObjectViewDto
			{
				Default = new DirectoryObjectViewSettingsDto
				{
					NavigationLinksEnabled = false,
					Sections = []
				},
				Azure = new DirectoryObjectViewSettingsDto
				{
					NavigationLinksEnabled = false,
					Sections = []
				}
			},
			ModifyForm = new DirectoryObjectViewDto
			{
				Default = new DirectoryObjectViewSettingsDto
				{
					NavigationLinksEnabled = true,
					Sections = modify
				},
				Azure = new DirectoryObjectViewSettingsDto
				{
					NavigationLinksEnabled = true,
					Sections = modifyAzure
				}
			},
			RenameForm = new DirectoryObjectViewDto
			{
				Default = new DirectoryObjectViewSettingsDto
				{
					NavigationLinksEnabled = false,
					Sections = rename
				},
				Azure = new DirectoryObjectViewSettingsDto
				{
					NavigationLinksEnabled = false,
					Sections = renameAzure
				}
			}
		};
	}
}
