using System.Text.Json;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Remoting;

#pragma warning disable CS0618

namespace Daldalio.Adaxes.Backend;

internal partial class SelfServiceWebInterfaceConfigurationCreator
    : BuiltinWebInterfaceConfigurationCreator
{
    /// <summary>
    /// Each out parameter is assigned exactly once and never read, so callers get four independent
    /// arrays. Sections are a mix of DirectoryPropertiesSectionDto, MembersSectionDto,
    /// MemberOfSectionDto and whatever CreateExchangePropertiesSection returns, all typed as
    /// DirectoryObjectViewSectionDtoBase.
    /// </summary>
    private void CreateFormsAndViewsForGroupOnPrem(
        out DirectoryObjectViewSectionDtoBase[] view,
        out DirectoryObjectViewSectionDtoBase[] create,
        out DirectoryObjectViewSectionDtoBase[] modify,
        out DirectoryObjectViewSectionDtoBase[] rename)
    {
        // The view layout has five sections in this order: General, Members, Member Of, Exchange
        // properties for a mail-enabled universal distribution group, and Other. All five have
        // HiddenByDefault set to false.
        view = [
            new DirectoryPropertiesSectionDto
            {
                // The General section is editable and holds description, mail and the owner list,
                // so the view form shows mail here and not under Other.
                Title = "Configuration.GeneralSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new DirectoryPropertiesSectionItemDto
                    {
                        // Items carry only a Name, which is the attribute to display. Only the
                        // adm-ManagedByList item below sets Parameters.
                        Name = "description",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "mail",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "adm-ManagedByList",
                        Parameters = new DirectoryPropertiesSectionItemManagedByParamsDto
                        {
                            OwnersTypes = ManagedByParamsOwnersTypes.Primary | ManagedByParamsOwnersTypes.Secondary,
                            HideManagerCanUpdateMembership = true,
                            CriteriaSettings = new CriteriaSettingsDto
                            {
                                Mode = CriteriaSettingsMode.Specific,
                                Default = new CriteriaItemSettingsDto(),
                                Specific = new ObjectTypesCriteriaSettingsDto
                                {
                                    ObjectTypes =
                                    [
                                        new ObjectTypeCriteriaSettingsDto
                                        {
                                            // The owner picker uses Mode Specific and lists two
                                            // object types, user and group, both enabled, each
                                            // with empty criteria. OwnersTypes combines the
                                            // Primary and Secondary flags, and
                                            // HideManagerCanUpdateMembership is true. The same
                                            // block is repeated in the create and modify layouts
                                            // as separate instances, so a change to owner
                                            // selection must be made in all three places.
                                            Type = "user",
                                            Enabled = true,
                                            Criteria = new CriteriaItemSettingsDto(),
                                        },
                                        new ObjectTypeCriteriaSettingsDto
                                        {
                                            Type = "group",
                                            Enabled = true,
                                            Criteria = new CriteriaItemSettingsDto(),
                                        },
                                    ],
                                    CommonCriteria = new CriteriaItemSettingsDto(),
                                },
                            },
                            ColumnsSettings = new ColumnsCustomizationDto(),
                        },
                    },
                ],
            },
            new MembersSectionDto
            {
                Title = "Configuration.MembersSectionTitle",
                Description = null,
                HiddenByDefault = false,
                MemberManagement = new ManageGroupMembersSettingsDto
                {
                    AddMemberEnabled = true,
                    RemoveMemberEnabled = true,
                    IndirectMembershipOptions = new CheckboxDisplayOptionsDto
                    {
                        Visible = true,
                        PreviewAndSelect = true,
                    },
                    CriteriaSettings = new CriteriaSettingsDto(),
                    ColumnsSettings = new ColumnsCustomizationDto(),
                    AddMemberColumnsSettings = new ColumnsCustomizationDto(),
                    RuleBasedMembershipSettings = new RuleBasedMembershipSettingsDto()
                    {
                        DisplayLastUpdateTime = true,
                        AllowManualUpdate = false,
                    },
                    RootContainersEnabled = false,
                    MultipleSelectionEnabled = true,
                },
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
                        PreviewAndSelect = true,
                    },
                    Criteria = new CriteriaItemSettingsDto(),
                    ColumnsSettings = new ColumnsCustomizationDto(),
                    AddGroupColumnsSettings = new ColumnsCustomizationDto(),
                    MultipleSelectionEnabled = true,
                },
            },
            CreateExchangePropertiesSection(
            [
                ExchangePropertiesRecipientType.MailUniversalDistributionGroup,
            ]),
            new DirectoryPropertiesSectionDto
            {
                Title = "Configuration.OtherSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new DirectoryPropertiesSectionItemDto
                    {
                        // The Other section in the view layout is visible by default and holds
                        // info, whenCreated and adm-ProtectedFromDeletion. The Members section
                        // above sets DisplayLastUpdateTime to true and AllowManualUpdate to false
                        // for rule-based membership, and disables root containers. Both membership
                        // sections allow adding, removing and multiple selection.
                        Name = "info",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "whenCreated",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "adm-ProtectedFromDeletion",
                    },
                ],
            },
        ];

        // The create layout has three sections: General, Owners and Other. Its Other section is
        // the only one in this method with HiddenByDefault set to true.
        create = [
            new DirectoryPropertiesSectionDto
            {
                // In the create layout, General holds the naming attributes cn and sAMAccountName
                // plus description, groupType and adm-ProtectedFromDeletion.
                Title = "Configuration.GeneralSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new DirectoryPropertiesSectionItemDto
                    {
                        // cn and sAMAccountName appear only in the create and rename layouts.
                        // groupType appears only here, in the create layout.
                        Name = "cn",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "sAMAccountName",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "description",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "groupType",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "adm-ProtectedFromDeletion",
                    },
                ],
            },
            new DirectoryPropertiesSectionDto
            {
                Title = "Configuration.OwnersSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new DirectoryPropertiesSectionItemDto
                    {
                        // In the create layout the owner list sits in its own Owners section. The
                        // view and modify layouts place it inside General instead.
                        Name = "adm-ManagedByList",
                        Parameters = new DirectoryPropertiesSectionItemManagedByParamsDto
                        {
                            OwnersTypes = ManagedByParamsOwnersTypes.Primary | ManagedByParamsOwnersTypes.Secondary,
                            HideManagerCanUpdateMembership = true,
                            CriteriaSettings = new CriteriaSettingsDto
                            {
                                Mode = CriteriaSettingsMode.Specific,
                                Default = new CriteriaItemSettingsDto(),
                                Specific = new ObjectTypesCriteriaSettingsDto
                                {
                                    ObjectTypes =
                                    [
                                        new ObjectTypeCriteriaSettingsDto
                                        {
                                            // Same user and group owner criteria as the view
                                            // layout. Keep this block matched with the other two
                                            // copies.
                                            Type = "user",
                                            Enabled = true,
                                            Criteria = new CriteriaItemSettingsDto(),
                                        },
                                        new ObjectTypeCriteriaSettingsDto
                                        {
                                            Type = "group",
                                            Enabled = true,
                                            Criteria = new CriteriaItemSettingsDto(),
                                        },
                                    ],
                                    CommonCriteria = new CriteriaItemSettingsDto(),
                                },
                            },
                            ColumnsSettings = new ColumnsCustomizationDto(),
                        },
                    },
                ],
            },
            new DirectoryPropertiesSectionDto
            {
                Title = "Configuration.OtherSectionTitle",
                Description = null,
                HiddenByDefault = true,
                Editable = true,
                Items =
                [
                    new DirectoryPropertiesSectionItemDto
                    {
                        // In the create layout mail sits in the hidden Other section, after info.
                        // The view layout shows mail under General.
                        Name = "info",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "mail"
                    },
                ],
            },
        ];

        // The modify layout has two visible sections, General and Other. Neither cn nor
        // sAMAccountName is listed, and both appear in the rename layout.
        modify = [
            new DirectoryPropertiesSectionDto
            {
                // General in the modify layout holds only description and the owner list.
                Title = "Configuration.GeneralSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new DirectoryPropertiesSectionItemDto
                    {
                        // description is the first item of General in the view and modify layouts.
                        Name = "description",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "adm-ManagedByList",
                        Parameters = new DirectoryPropertiesSectionItemManagedByParamsDto
                        {
                            OwnersTypes = ManagedByParamsOwnersTypes.Primary | ManagedByParamsOwnersTypes.Secondary,
                            HideManagerCanUpdateMembership = true,
                            CriteriaSettings = new CriteriaSettingsDto
                            {
                                Mode = CriteriaSettingsMode.Specific,
                                Default = new CriteriaItemSettingsDto(),
                                Specific = new ObjectTypesCriteriaSettingsDto
                                {
                                    ObjectTypes =
                                    [
                                        new ObjectTypeCriteriaSettingsDto
                                        {
                                            // Third copy of the owner criteria block, with user
                                            // and group both enabled and empty criteria.
                                            Type = "user",
                                            Enabled = true,
                                            Criteria = new CriteriaItemSettingsDto(),
                                        },
                                        new ObjectTypeCriteriaSettingsDto
                                        {
                                            Type = "group",
                                            Enabled = true,
                                            Criteria = new CriteriaItemSettingsDto(),
                                        },
                                    ],
                                    CommonCriteria = new CriteriaItemSettingsDto(),
                                },
                            },
                            ColumnsSettings = new ColumnsCustomizationDto(),
                        },
                    },
                ],
            },
            new DirectoryPropertiesSectionDto
            {
                Title = "Configuration.OtherSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new DirectoryPropertiesSectionItemDto
                    {
                        // The modify layout lists mail before info, which is the reverse of the
                        // create layout. adm-ProtectedFromDeletion is added here, while in the
                        // create layout it sits under General.
                        Name = "mail"
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "info"
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "adm-ProtectedFromDeletion",
                    },
                ],
            },
        ];

        // The rename layout has two visible sections. The first holds cn alone, and the second
        // holds displayName and sAMAccountName.
        rename = [
            new DirectoryPropertiesSectionDto
            {
                // Rename section title. Its only item is cn.
                Title = "Configuration.RenameSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new DirectoryPropertiesSectionItemDto
                    {
                        // cn is the only item in the rename section.
                        Name = "cn",
                    },
                ],
            },
            new DirectoryPropertiesSectionDto
            {
                Title = "Configuration.RelatedPropertiesSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new DirectoryPropertiesSectionItemDto
                    {
                        // displayName appears in no other layout in this method. sAMAccountName
                        // follows it, after appearing earlier under General in the create layout.
                        Name = "displayName",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "sAMAccountName",
                    },
                ],
            },
        ];
    }
}
