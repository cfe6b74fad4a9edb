/*
 * Builds the built-in web interface layouts for Azure groups: the sections shown on the view,
 * create, modify and rename forms, and which group-type options each form offers.
 * CreateFormsAndViewsForGroupAzure assembles the four section arrays. It calls
 * CreateAzureGroupSettings once per form kind (View, Create, Modify) to fill each settings
 * section. That helper walks every AzureADGroupType value and keeps only the types that have an
 * entry for the requested form kind. Nothing is shared between calls: each call builds new arrays
 * and DTOs.
 */
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Backend
{
    internal abstract partial class BuiltinWebInterfaceConfigurationCreator
    {
        /// <summary>
        /// Fills all four out arrays on every call. The sections appear in each array in the order
        /// they are written here. The view, create and modify forms each put the settings section
        /// and the membership-type section in a different place. CreateMembershipTypeSection gets
        /// true only for the create form and false for view and modify, so the flag is what
        /// separates the creation variant from the others.
        /// </summary>
        private void CreateFormsAndViewsForGroupAzure(
            out DirectoryObjectViewSectionDtoBase[] view,
            out DirectoryObjectViewSectionDtoBase[] create,
            out DirectoryObjectViewSectionDtoBase[] modify,
            out DirectoryObjectViewSectionDtoBase[] rename)
        {
            // The view form is the richest of the four. It shows mail and the Azure group type
            // read from the directory, and lets members and member-of groups be added and removed
            // with multiple selection. It also carries an Exchange section limited to the
            // SharedMailbox recipient type, and ends with whenCreated and the deletion-protection
            // flag under the "Other" heading.
            view = new DirectoryObjectViewSectionDtoBase[]
            {
                new DirectoryPropertiesSectionDto
                {
                    // The same title keys are reused across the view, create and modify forms, so
                    // a section with a given key has the same heading in each form.
                    Title = "Configuration.GeneralSectionTitle",
                    Editable = true,
                    Items = new DirectoryPropertiesSectionItemDto[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "description" },
                        new DirectoryPropertiesSectionItemDto { Name = "mail" },
                        new DirectoryPropertiesSectionItemDto { Name = "adm-AzureGroupType" },
                        new DirectoryPropertiesSectionItemDto {Name = "adm-ManagedByList" },
                    },
                },
                new MembersSectionDto
                {
                    Title = "Configuration.MembersSectionTitle",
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
                        RuleBasedMembershipSettings = new RuleBasedMembershipSettingsDto
                        {
                            AllowManualUpdate = true,
                            DisplayLastUpdateTime = true,
                        },
                        RootContainersEnabled = false,
                        MultipleSelectionEnabled = true,
                    },
                },
                CreateMembershipTypeSection(false),
                new MemberOfSectionDto
                {
                    Title = "Configuration.MemberOfSectionTitle",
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
                new AzureGroupSettingsSectionDto
                {
                    Title = "Configuration.SettingsSectionTitle",
                    GroupSettings = CreateAzureGroupSettings(FormViewType.View),
                    Editable = true,
                },
                CreateExchangePropertiesSection(new[] { ExchangePropertiesRecipientType.SharedMailbox }, null),
                new DirectoryPropertiesSectionDto
                {
                    Title = "Configuration.OtherSectionTitle",
                    Editable = true,
                    Items = new DirectoryPropertiesSectionItemDto[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "whenCreated" },
                        new DirectoryPropertiesSectionItemDto { Name = "adm-ProtectedFromDeletion" },
                    },
                },
            };

            // The create form is the only one that includes cn, since the name is supplied when
            // the group is created. It moves owners (adm-ManagedByList) into a section of their
            // own and puts adm-ProtectedFromDeletion in the general section rather than under
            // "Other". It ends with an additional-properties section that starts hidden.
            create = new DirectoryObjectViewSectionDtoBase[]
            {
                new DirectoryPropertiesSectionDto
                {
                    Title = "Configuration.GeneralSectionTitle",
                    Editable = true,
                    Items = new DirectoryPropertiesSectionItemDto[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "cn" },
                        new DirectoryPropertiesSectionItemDto { Name = "description" },
                        new DirectoryPropertiesSectionItemDto { Name = "adm-AzureGroupType" },
                        new DirectoryPropertiesSectionItemDto { Name = "adm-ProtectedFromDeletion" },
                    },
                },
                new DirectoryPropertiesSectionDto
                {
                    Title = "Configuration.OwnersSectionTitle",
                    Editable = true,
                    Items = new DirectoryPropertiesSectionItemDto[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "adm-ManagedByList", },
                    },
                },
                new AzureGroupSettingsSectionDto
                {
                    Title = "Configuration.SettingsSectionTitle",
                    GroupSettings = CreateAzureGroupSettings(FormViewType.Create),
                },
                CreateMembershipTypeSection(true),
                new AdditionalPropertiesSectionDto
                {
                    Title = "Configuration.AdditionalPropertiesSectionTitle",
                    HiddenByDefault = true,
                },
            };

            // The modify form drops cn, mail, the group type and whenCreated, leaving only the
            // fields that are edited after creation. Unlike the view form, its settings section
            // does not set Editable.
            modify = new DirectoryObjectViewSectionDtoBase[]
            {
                new DirectoryPropertiesSectionDto
                {
                    Title = "Configuration.GeneralSectionTitle",
                    Editable = true,
                    Items = new DirectoryPropertiesSectionItemDto[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "description" },
                        new DirectoryPropertiesSectionItemDto { Name = "adm-ManagedByList", },
                    },
                },
                CreateMembershipTypeSection(false),
                new AzureGroupSettingsSectionDto
                {
                    Title = "Configuration.SettingsSectionTitle",
                    GroupSettings = CreateAzureGroupSettings(FormViewType.Modify),
                },
                new DirectoryPropertiesSectionDto
                {
                    Title = "Configuration.OtherSectionTitle",
                    Editable = true,
                    Items = new DirectoryPropertiesSectionItemDto[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "adm-ProtectedFromDeletion" },
                    },
                },
            };

            // Rename gets an empty array rather than null, so a caller that loops over the
            // sections finds zero items instead of failing.
            rename = System.Array.Empty<DirectoryObjectViewSectionDtoBase>();
        }

        /// <summary>
        /// Returns one settings entry per Azure group type that has a definition for the given form
        /// kind. Entries come out in enum order. A type is left out when its inner switch has no
        /// case for that form kind. For example, Security with FormViewType.Modify matches no inner
        /// case, so dto stays null and the result has no Security entry. Any FormViewType other
        /// than View, Create or Modify yields only the entries that come from the default branch.
        /// </summary>
        protected static AzureGroupSettingsDto[] CreateAzureGroupSettings(FormViewType type)
        {
            // The list keeps insertion order, so the returned array follows the enum iteration
            // order.
            ICollection<AzureGroupSettingsDto> collection = new List<AzureGroupSettingsDto>();

            // Enum.GetValues returns the declared members sorted by their underlying values. A
            // member added to AzureADGroupType later is picked up here without any change to this
            // loop.
            foreach (AzureADGroupType groupType in System.Enum.GetValues(typeof(AzureADGroupType)))
            {
                // dto is reset on every pass so that a type with no matching case is skipped
                // rather than being added with the previous type's settings.
                AzureGroupSettingsDto dto = null;

                switch (groupType)
                {
                    case AzureADGroupType.Microsoft365:
                        // For Microsoft 365 groups, role assignability is offered on view and
                        // create but not on modify. Create offers Email instead of the email and
                        // calendar delivery options that view and modify show.
                        switch (type)
                        {
                            case FormViewType.View:
                                dto = new AzureGroupSettingsDto
                                {
                                    GroupType = groupType,
                                    Enabled = true,
                                    AllowToEmailThisGroup = true,
                                    SendCopiesOfChatsAndEvents = true,
                                    HideGlobalAddressList = true,
                                    Privacy = true,
                                    IsAssignableToRole = true,
                                };
                                break;

                            case FormViewType.Create:
                                dto = new AzureGroupSettingsDto
                                {
                                    GroupType = groupType,
                                    Enabled = true,
                                    Email = true,
                                    Privacy = true,
                                    IsAssignableToRole = true,
                                };
                                break;

                            case FormViewType.Modify:
                                dto = new AzureGroupSettingsDto
                                {
                                    GroupType = groupType,
                                    Enabled = true,
                                    AllowToEmailThisGroup = true,
                                    SendCopiesOfChatsAndEvents = true,
                                    HideGlobalAddressList = true,
                                    Privacy = true,
                                };
                                break;
                        }
                        // This break leaves the outer switch on group type; the inner breaks only
                        // leave the switch on form kind.
                        break;

                    // Distribution and mail-enabled security groups share one block through
                    // stacked case labels, so both get identical settings for every form kind.
                    case AzureADGroupType.Distribution:
                    case AzureADGroupType.MailEnabledSecurity:
                        switch (type)
                        {
                            case FormViewType.View:
                                dto = new AzureGroupSettingsDto
                                {
                                    GroupType = groupType,
                                    Enabled = true,
                                    AllowToEmailThisGroup = true,
                                };
                                break;

                            // Create is the only form kind for these two types that also enables
                            // the Email field, so an address can be entered when the group is
                            // made.
                            case FormViewType.Create:
                                dto = new AzureGroupSettingsDto
                                {
                                    GroupType = groupType,
                                    Enabled = true,
                                    Email = true,
                                    AllowToEmailThisGroup = true,
                                };
                                break;

                            case FormViewType.Modify:
                                dto = new AzureGroupSettingsDto
                                {
                                    GroupType = groupType,
                                    Enabled = true,
                                    AllowToEmailThisGroup = true,
                                };
                                break;
                        }
                        break;

                    case AzureADGroupType.Security:
                        // Security groups define only View and Create. Modify falls through the
                        // inner switch with dto still null, so Security is absent from the modify
                        // settings.
                        switch (type)
                        {
                            case FormViewType.View:
                                dto = new AzureGroupSettingsDto
                                {
                                    GroupType = groupType,
                                    Enabled = true,
                                    IsAssignableToRole = true,
                                };
                                break;

                            case FormViewType.Create:
                                dto = new AzureGroupSettingsDto
                                {
                                    GroupType = groupType,
                                    Enabled = true,
                                    IsAssignableToRole = true,
                                };
                                break;
                        }
                        break;

                    // Unknown has its own empty case so it does not reach the default branch. It
                    // is therefore never offered on any form.
                    case AzureADGroupType.Unknown:
                        break;

                    // Any group type not named above gets a bare enabled entry for every form
                    // kind, including kinds other than View, Create and Modify.
                    default:
                        dto = new AzureGroupSettingsDto
                        {
                            GroupType = groupType,
                            Enabled = true,
                        };
                        break;
                }

                // A null here means the type has no entry for this form kind.
                if (dto != null)
                {
                    collection.Add(dto);
                }
            }

            // The list is copied into a new array each call, so callers can change the result
            // without affecting later calls.
            return collection.ToArray();
        }
    }
}
