/*
 * Builds the built-in web interface configuration for the group and computer object types as trees
 * of DTOs, one ObjectTypeConfigurationDto per type. For groups, the section arrays come from two
 * helper methods through out parameters, one for on-premises and one for Azure. Null slots are
 * then dropped, and the arrays are packed into four views: object view, create form, modify form
 * and rename form. Each view has a Default and an Azure variant. For computers, every section is
 * declared inline and only the Default variant is filled. The two methods share no state and can
 * be called in any order.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

using System.Linq;

namespace Daldalio.Adaxes.Backend
{
    internal abstract partial class BuiltinWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreatorBase
    {
        /// <summary>
        /// Builds the group configuration from section arrays that the two helpers may leave with
        /// null slots, which are stripped here while the order is kept. For example, if the
        /// on-premises helper returns [A, null, B] for the object view, Default.Sections becomes
        /// [A, B]. Being protected virtual, a derived creator can replace the whole group
        /// configuration.
        /// </summary>
        protected virtual ObjectTypeConfigurationDto CreateFormsAndViewsForGroup()
        {
            // Fills four arrays, in order: object view, create form, modify form and rename form.
            // Each feeds the Default variant of the matching view below. The language requires the
            // helper to assign every out parameter before it returns.
            CreateFormsAndViewsForGroupOnPrem(
                out DirectoryObjectViewSectionDtoBase[] sections,
                out DirectoryObjectViewSectionDtoBase[] createFormSections,
                out DirectoryObjectViewSectionDtoBase[] modifyFormSections,
                out DirectoryObjectViewSectionDtoBase[] renameFormSections);

            // Produces the Azure counterparts of the same four arrays. Each lands in the Azure
            // property of the matching view, so on-premises and Azure layouts can differ section
            // by section.
            CreateFormsAndViewsForGroupAzure(
                out DirectoryObjectViewSectionDtoBase[] azureSections,
                out DirectoryObjectViewSectionDtoBase[] azureCreateFormSections,
                out DirectoryObjectViewSectionDtoBase[] azureModifyFormSections,
                out DirectoryObjectViewSectionDtoBase[] azureRenameFormSections);

            // Navigation links are turned on only for the object view, in both variants; all three
            // forms have them off. Each Where(...).ToArray() builds a new array, so the DTO does
            // not keep the arrays the helpers returned.
            return new ObjectTypeConfigurationDto
            {
                ObjectType = "group",
                ObjectView = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = true,
                        Sections = sections.Where(i => i != null).ToArray()
                    },
                    Azure = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = true,
                        Sections = azureSections.Where(i => i != null).ToArray()
                    }
                },
                CreateForm = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = false,
                        Sections = createFormSections.Where(i => i != null).ToArray()
                    },
                    Azure = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = false,
                        Sections = azureCreateFormSections.Where(i => i != null).ToArray()
                    }
                },
                ModifyForm = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = false,
                        Sections = modifyFormSections.Where(i => i != null).ToArray()
                    },
                    Azure = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = false,
                        Sections = azureModifyFormSections.Where(i => i != null).ToArray()
                    }
                },
                RenameForm = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = false,
                        Sections = renameFormSections.Where(i => i != null).ToArray()
                    },
                    Azure = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = false,
                        Sections = azureRenameFormSections.Where(i => i != null).ToArray()
                    }
                }
            };
        }

        /// <summary>
        /// Static and free of instance state, so it returns a newly built DTO tree on every call.
        /// Only the Default variant is assigned on each of the four views; no Azure setting is set
        /// here.
        /// </summary>
        private static ObjectTypeConfigurationDto CreateFormsAndViewsForComputer()
        {
            // The object view has four sections: General, Operating System, Member Of and Other.
            // Operating System is the only one marked Editable = false, so its three OS properties
            // are shown read-only. Member Of lets the user add and remove groups with multiple
            // selection. It also shows the indirect-membership checkbox with preview-and-select.
            // Its criteria and the two column settings are new, empty DTOs.
            DirectoryObjectViewSectionDtoBase[] sections =
            {
                new DirectoryPropertiesSectionDto
                {
                    // Each title here is a dotted string beginning with "Configuration.", the same
                    // form used by every section in this method. Description is left null on all
                    // of them.
                    Title = "Configuration.GeneralSectionTitle",
                    Description = null,
                    HiddenByDefault = false,
                    Editable = true,
                    Items = new[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "sAMAccountName" },
                        new DirectoryPropertiesSectionItemDto { Name = "dnsHostName" },
                        new DirectoryPropertiesSectionItemDto { Name = "wkfield-computerRole" },
                        new DirectoryPropertiesSectionItemDto { Name = "description" },
                        new DirectoryPropertiesSectionItemDto { Name = "adm-ManagedByList" }
                    }
                },
                new DirectoryPropertiesSectionDto
                {
                    Title = "Configuration.OperationSystemSectionTitle",
                    Description = null,
                    HiddenByDefault = false,
                    Editable = false,
                    Items = new[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "operatingSystem" },
                        new DirectoryPropertiesSectionItemDto { Name = "operatingSystemVersion" },
                        new DirectoryPropertiesSectionItemDto { Name = "operatingSystemServicePack" }
                    }
                },
                new MemberOfSectionDto
                {
                    Title = "Configuration.MemberOfSectionTitle",
                    Description = null,
                    HiddenByDefault = false,
                    ManageMemberOfSettings = new ManageMemberOfSettingsDto
                    {
                        AddGroupEnabled = true,
                        RemoveGroupEnabled = true,
                        IndirectMembershipOptions = new CheckboxDisplayOptionsDto
                        {
                            Visible = true,
                            PreviewAndSelect = true
                        },
                        Criteria = new CriteriaItemSettingsDto(),
                        ColumnsSettings = new ColumnsCustomizationDto(),
                        AddGroupColumnsSettings = new ColumnsCustomizationDto(),
                        MultipleSelectionEnabled = true
                    }
                },
                new DirectoryPropertiesSectionDto
                {
                    Title = "Configuration.OtherSectionTitle",
                    Description = null,
                    HiddenByDefault = false,
                    Editable = true,
                    Items = new[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "location" },
                        new DirectoryPropertiesSectionItemDto { Name = "seeAlso" },
                        new DirectoryPropertiesSectionItemDto { Name = "whenCreated" },
                        new DirectoryPropertiesSectionItemDto { Name = "adm-ProtectedFromDeletion" }
                    }
                }
            };

            // The create form has four sections. General carries cn, sAMAccountName, the account
            // allowed to join the computer to the domain, and deletion protection. Owners carries
            // only the managed-by list. Other and Additional Properties are both hidden by
            // default. Additional Properties sets no item list.
            DirectoryObjectViewSectionDtoBase[] createFormSections =
            {
                new DirectoryPropertiesSectionDto
                {
                    // Among the three section arrays in this method, cn appears only in the create
                    // form. The view and modify form work on a computer that already exists.
                    Title = "Configuration.GeneralSectionTitle",
                    Description = null,
                    HiddenByDefault = false,
                    Editable = true,
                    Items = new[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "cn" },
                        new DirectoryPropertiesSectionItemDto { Name = "sAMAccountName" },
                        new DirectoryPropertiesSectionItemDto { Name = "adm-UserOrGroupThatCanJoinComputerToDomain" },
                        new DirectoryPropertiesSectionItemDto { Name = "adm-ProtectedFromDeletion" }
                    }
                },
                new DirectoryPropertiesSectionDto
                {
                    Title = "Configuration.OwnersSectionTitle",
                    Description = null,
                    HiddenByDefault = false,
                    Editable = true,
                    Items = new[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "adm-ManagedByList" }
                    }
                },
                new DirectoryPropertiesSectionDto
                {
                    Title = "Configuration.OtherSectionTitle",
                    Description = null,
                    HiddenByDefault = true,
                    Editable = true,
                    Items = new[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "location" },
                        new DirectoryPropertiesSectionItemDto { Name = "seeAlso" }
                    }
                },
                new AdditionalPropertiesSectionDto
                {
                    Title = "Configuration.AdditionalPropertiesSectionTitle",
                    Description = null,
                    HiddenByDefault = true
                }
            };

            // The modify form keeps two sections, both visible and editable. Location moves into
            // General here, while in the object view it sits under Other. The OS properties,
            // dnsHostName, the computer role and whenCreated are left out, so they cannot be
            // edited through this form.
            DirectoryObjectViewSectionDtoBase[] modifyFormSections =
            {
                new DirectoryPropertiesSectionDto
                {
                    // The General section here holds description, location and the managed-by
                    // list.
                    Title = "Configuration.GeneralSectionTitle",
                    Description = null,
                    HiddenByDefault = false,
                    Editable = true,
                    Items = new[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "description" },
                        new DirectoryPropertiesSectionItemDto { Name = "location" },
                        new DirectoryPropertiesSectionItemDto { Name = "adm-ManagedByList" }
                    }
                },
                new DirectoryPropertiesSectionDto
                {
                    Title = "Configuration.OtherSectionTitle",
                    Description = null,
                    HiddenByDefault = false,
                    Editable = true,
                    Items = new[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "seeAlso" },
                        new DirectoryPropertiesSectionItemDto { Name = "adm-ProtectedFromDeletion" }
                    }
                }
            };

            // The arrays are assigned as they are, without null filtering, because every element
            // is built inline and none is null. RenameForm gets Array.Empty, a shared zero-length
            // array. The rename form therefore has no sections, and its Sections value is never
            // null.
            return new ObjectTypeConfigurationDto
            {
                ObjectType = "computer",
                ObjectView = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = false,
                        Sections = sections
                    }
                },
                CreateForm = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = false,
                        Sections = createFormSections
                    }
                },
                ModifyForm = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = false,
                        Sections = modifyFormSections
                    }
                },
                RenameForm = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = false,
                        Sections = System.Array.Empty<DirectoryObjectViewSectionDtoBase>()
                    }
                }
            };
        }
    }
}
