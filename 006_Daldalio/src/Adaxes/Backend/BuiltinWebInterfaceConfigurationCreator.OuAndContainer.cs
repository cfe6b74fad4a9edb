/*
 * Builds the built-in forms-and-views layout for two directory object types, organizational units
 * and containers, as ObjectTypeConfigurationDto graphs. Each static method first fills local
 * arrays of sections that hold ordered property names. It then attaches them to the ObjectView,
 * CreateForm, ModifyForm and RenameForm slots, each of which has only a Default settings entry.
 * Neither method reads or writes shared state or depends on call order, and every call allocates a
 * new graph, so changing one result does not affect another.
 */
using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Backend
{
	internal abstract partial class BuiltinWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreatorBase
	{
		#region FormsAndViews

		#region Settings for an OU object

		/// <summary>
		/// Returns the "organizationalUnit" configuration, with a different section list for
		/// viewing, creating and modifying, and no sections for renaming.
		/// </summary>
		private static ObjectTypeConfigurationDto CreateFormsAndViewsForOu()
		{
			// Read-only view layout, with every section marked Editable. The address section here
			// lists the single item "wkfield-address", while the create and modify forms list the
			// separate address attributes instead.
			DirectoryObjectViewSectionDtoBase[] settingsSections =
			[
				new DirectoryPropertiesSectionDto
				{
					// Titles are key-like strings, not display text, and the same title is reused
					// in the view, create and modify layouts.
					Title = "Configuration.GeneralSectionTitle",
					Editable = true,
					Items =
					[
						new DirectoryPropertiesSectionItemDto { Name = "description" },
						new DirectoryPropertiesSectionItemDto { Name = "telephoneNumber" },
						new DirectoryPropertiesSectionItemDto { Name = "facsimileTelephoneNumber" },
						new DirectoryPropertiesSectionItemDto { Name = "wWWHomePage" },
						new DirectoryPropertiesSectionItemDto { Name = "adm-ManagedByList" }
					]
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.AddressSectionTitle",
					Editable = true,
					Items =
					[
						new DirectoryPropertiesSectionItemDto { Name = "wkfield-address" },
						new DirectoryPropertiesSectionItemDto { Name = "postOfficeBox" }
					]
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.OtherSectionTitle",
					Editable = true,
					Items =
					[
						new DirectoryPropertiesSectionItemDto { Name = "seeAlso" },
						new DirectoryPropertiesSectionItemDto { Name = "whenCreated" },
						new DirectoryPropertiesSectionItemDto { Name = "adm-ProtectedFromDeletion" }
					]
				}
			];

			// Creation layout with five sections. Only this OU layout puts "ou" first and gives
			// owners ("adm-ManagedByList") a section of their own. The last three sections set
			// HiddenByDefault, so only General and Owners start out visible.
			DirectoryObjectViewSectionDtoBase[] createSettingsSections =
			[
				new DirectoryPropertiesSectionDto
				{
					// "whenCreated" is absent here because this section set is used before the
					// object exists.
					Title = "Configuration.GeneralSectionTitle",
					Editable = true,
					Items =
					[
						new DirectoryPropertiesSectionItemDto { Name = "ou" },
						new DirectoryPropertiesSectionItemDto { Name = "description" },
						new DirectoryPropertiesSectionItemDto { Name = "adm-ProtectedFromDeletion" }
					]
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.OwnersSectionTitle",
					Editable = true,
					Items =
					[
						new DirectoryPropertiesSectionItemDto { Name = "adm-ManagedByList" }
					]
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.AddressSectionTitle",
					Editable = true,
					HiddenByDefault = true,
					Items =
					[
						new DirectoryPropertiesSectionItemDto { Name = "street" },
						new DirectoryPropertiesSectionItemDto { Name = "postOfficeBox" },
						new DirectoryPropertiesSectionItemDto { Name = "l" },
						new DirectoryPropertiesSectionItemDto { Name = "st" },
						new DirectoryPropertiesSectionItemDto { Name = "postalCode" },
						new DirectoryPropertiesSectionItemDto { Name = "c" }
					]
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.OtherSectionTitle",
					Editable = true,
					HiddenByDefault = true,
					Items =
					[
						new DirectoryPropertiesSectionItemDto { Name = "telephoneNumber" },
						new DirectoryPropertiesSectionItemDto { Name = "facsimileTelephoneNumber" },
						new DirectoryPropertiesSectionItemDto { Name = "wWWHomePage" },
						new DirectoryPropertiesSectionItemDto { Name = "seeAlso" }
					]
				},
				new AdditionalPropertiesSectionDto
				{
					Title = "Configuration.AdditionalPropertiesSectionTitle",
					HiddenByDefault = true
				}
			];

			// Modify layout, which has the same General section as the view but expands the
			// address into six attributes. It drops "whenCreated" and keeps "seeAlso" and
			// "adm-ProtectedFromDeletion" under Other.
			DirectoryObjectViewSectionDtoBase[] modifySettingsSections =
			[
				new DirectoryPropertiesSectionDto
				{
					// Unlike the creation layout, no section in this layout sets HiddenByDefault.
					Title = "Configuration.GeneralSectionTitle",
					Editable = true,
					Items =
					[
						new DirectoryPropertiesSectionItemDto { Name = "description" },
						new DirectoryPropertiesSectionItemDto { Name = "telephoneNumber" },
						new DirectoryPropertiesSectionItemDto { Name = "facsimileTelephoneNumber" },
						new DirectoryPropertiesSectionItemDto { Name = "wWWHomePage" },
						new DirectoryPropertiesSectionItemDto { Name = "adm-ManagedByList" }
					]
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.AddressSectionTitle",
					Editable = true,
					Items =
					[
						new DirectoryPropertiesSectionItemDto { Name = "street" },
						new DirectoryPropertiesSectionItemDto { Name = "postOfficeBox" },
						new DirectoryPropertiesSectionItemDto { Name = "l" },
						new DirectoryPropertiesSectionItemDto { Name = "st" },
						new DirectoryPropertiesSectionItemDto { Name = "postalCode" },
						new DirectoryPropertiesSectionItemDto { Name = "c" }
					]
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.OtherSectionTitle",
					Editable = true,
					Items =
					[
						new DirectoryPropertiesSectionItemDto { Name = "seeAlso" },
						new DirectoryPropertiesSectionItemDto { Name = "adm-ProtectedFromDeletion" }
					]
				}
			];

			// Combines the three arrays into the OU configuration. NavigationLinksEnabled is true
			// only on ModifyForm, and the RenameForm gets an empty section array rather than null.
			ObjectTypeConfigurationDto configuration = new ObjectTypeConfigurationDto
			{
				ObjectType = "organizationalUnit",
				ObjectView = new DirectoryObjectViewDto
				{
					Default = new DirectoryObjectViewSettingsDto
					{
						NavigationLinksEnabled = false,
						Sections = settingsSections
					}
				},
				CreateForm = new DirectoryObjectViewDto
				{
					Default = new DirectoryObjectViewSettingsDto
					{
						NavigationLinksEnabled = false,
						Sections = createSettingsSections
					}
				},
				ModifyForm = new DirectoryObjectViewDto
				{
					Default = new DirectoryObjectViewSettingsDto
					{
						NavigationLinksEnabled = true,
						Sections = modifySettingsSections
					}
				},
				RenameForm = new DirectoryObjectViewDto
				{
					Default = new DirectoryObjectViewSettingsDto
					{
						NavigationLinksEnabled = false,
						Sections = Array.Empty<DirectoryObjectViewSectionDtoBase>()
					}
				}
			};

			// Each call returns its own new instance, because all arrays and DTOs above are
			// created inside this method.
			return configuration;
		}

		#endregion

		#region Settings for a Container object

		/// <summary>
		/// Returns the "container" configuration, a smaller variant of the OU one that has no
		/// address, owner or additional-properties sections.
		/// </summary>
		private static ObjectTypeConfigurationDto CreateFormsAndViewsForContainer()
		{
			// View layout with one General section: "description", "whenCreated" and
			// "adm-ProtectedFromDeletion".
			DirectoryObjectViewSectionDtoBase[] settingsSections =
			[
				new DirectoryPropertiesSectionDto
				{
					// Editable is set even on this view section, matching the OU view sections.
					Title = "Configuration.GeneralSectionTitle",
					Editable = true,
					Items =
					[
						new DirectoryPropertiesSectionItemDto { Name = "description" },
						new DirectoryPropertiesSectionItemDto { Name = "whenCreated" },
						new DirectoryPropertiesSectionItemDto { Name = "adm-ProtectedFromDeletion" }
					]
				}
			];

			// Modify layout, the view section without "whenCreated".
			DirectoryObjectViewSectionDtoBase[] modifySettingsSections =
			[
				new DirectoryPropertiesSectionDto
				{
					// This is the only section the container modify form receives.
					Title = "Configuration.GeneralSectionTitle",
					Editable = true,
					Items =
					[
						new DirectoryPropertiesSectionItemDto { Name = "description" },
						new DirectoryPropertiesSectionItemDto { Name = "adm-ProtectedFromDeletion" }
					]
				}
			];

			// Both the CreateForm and the RenameForm get Array.Empty sections, so no container
			// create layout is defined here. NavigationLinksEnabled is false on all four slots,
			// unlike the OU ModifyForm.
			ObjectTypeConfigurationDto configuration = new ObjectTypeConfigurationDto
			{
				ObjectType = "container",
				ObjectView = new DirectoryObjectViewDto
				{
					Default = new DirectoryObjectViewSettingsDto
					{
						NavigationLinksEnabled = false,
						Sections = settingsSections
					}
				},
				CreateForm = new DirectoryObjectViewDto
				{
					Default = new DirectoryObjectViewSettingsDto
					{
						NavigationLinksEnabled = false,
						Sections = Array.Empty<DirectoryObjectViewSectionDtoBase>()
					}
				},
				ModifyForm = new DirectoryObjectViewDto
				{
					Default = new DirectoryObjectViewSettingsDto
					{
						NavigationLinksEnabled = false,
						Sections = modifySettingsSections
					}
				},
				RenameForm = new DirectoryObjectViewDto
				{
					Default = new DirectoryObjectViewSettingsDto
					{
						NavigationLinksEnabled = false,
						Sections = Array.Empty<DirectoryObjectViewSectionDtoBase>()
					}
				}
			};

			// As with the OU method, the graph is new on each call except for the shared
			// Array.Empty instances.
			return configuration;
		}

		#endregion

		#endregion
    }
}
