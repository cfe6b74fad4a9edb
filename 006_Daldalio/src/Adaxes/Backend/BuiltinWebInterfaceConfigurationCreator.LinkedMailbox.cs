/*
 * Builds the built-in web interface configuration for objects of type "adm-LinkedMailbox" as one
 * nested object graph of DTOs. The single method returns four layouts: a view page, a create form,
 * a modify form and a rename form. Each layout lists sections in display order, and each section
 * names directory properties by attribute name. The method uses only the `System` namespace and
 * the DTO model namespaces, and calls one shared helper on the class for the Exchange section.
 */
using System;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;


namespace Daldalio.Adaxes.Backend
{
    internal abstract partial class BuiltinWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreatorBase
    {
        /// <summary>
        /// Returns a new configuration graph on every call, so a caller can change the result
        /// without affecting later calls. Because the method is virtual, a derived creator can
        /// replace the whole linked-mailbox layout by overriding it. An override can also call this
        /// base version and edit the returned sections. The method holds no state and reads no
        /// fields of its own, so the order of calls does not matter.
        /// </summary>
        protected virtual ObjectTypeConfigurationDto CreateFormsAndViewsForLinkedMailbox()
        {
            // Only linked-mailbox recipients are listed. This array is passed to
            // `CreateExchangePropertiesSection` as its first argument, along with `null` as its
            // second. The view page then gets an Exchange section placed third, between the
            // Account and Member Of sections. The create, modify and rename forms have no Exchange
            // section.
            var recipientTypes = new ExchangePropertiesRecipientType[] { ExchangePropertiesRecipientType.LinkedMailbox };

            // The layouts share their section titles and several attribute names, but each section
            // and item is a separate instance. Editing one layout's "Account" section does not
            // change the section with the same title in another layout. The `ObjectType` string
            // must match the type name that the rest of the configuration uses to look this entry
            // up.
            return new ObjectTypeConfigurationDto()
            {
                ObjectType = "adm-LinkedMailbox",
                ObjectView = new DirectoryObjectViewDto()
                {
                    Default = new DirectoryObjectViewSettingsDto()
                    {
                        NavigationLinksEnabled = true,
                        Sections = new DirectoryObjectViewSectionDtoBase[]
                        {
                            new DirectoryPropertiesSectionDto()
                            {
                                // The view page has five sections, shown in array order: General,
                                // Account, Exchange, Member Of and Other. Every properties section
                                // here sets `Editable` to true. The Member Of section lets users
                                // add and remove groups, shows indirect membership with
                                // preview-and-select, and allows multiple selection. Its criteria
                                // and column settings are new, empty objects rather than null. The
                                // Other section lists "whenCreated", which does not appear on
                                // either form.
                                Title = "Configuration.GeneralSectionTitle",

                                Editable = true,
                                Items = new DirectoryPropertiesSectionItemDto[]
                                {
                                    new DirectoryPropertiesSectionItemDto() { Name = "displayName" },
                                    new DirectoryPropertiesSectionItemDto() { Name = "description" },
                                    new DirectoryPropertiesSectionItemDto() { Name = "mail" },
                                }
                            },
                            new DirectoryPropertiesSectionDto()
                            {
                                Title = "Configuration.AccountSectionTitle",

                                Editable = true,
                                Items = new DirectoryPropertiesSectionItemDto[]
                                {
                                    new DirectoryPropertiesSectionItemDto() { Name = "userPrincipalName" },
                                    new DirectoryPropertiesSectionItemDto() { Name = "sAMAccountName" },
                                }
                            },
                            CreateExchangePropertiesSection(recipientTypes, null),
                            new MemberOfSectionDto()
                            {
                                Title = "Configuration.MemberOfSectionTitle",

                                ManageMemberOfSettings = new ManageMemberOfSettingsDto()
                                {
                                    AddGroupEnabled = true,
                                    RemoveGroupEnabled = true,

                                    IndirectMembershipOptions = new CheckboxDisplayOptionsDto()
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
                            new DirectoryPropertiesSectionDto()
                            {
                                Title = "Configuration.OtherSectionTitle",

                                Editable = true,
                                Items = new DirectoryPropertiesSectionItemDto[]
                                {
                                    new DirectoryPropertiesSectionItemDto() { Name = "seeAlso" },
                                    new DirectoryPropertiesSectionItemDto() { Name = "whenCreated" },
                                    new DirectoryPropertiesSectionItemDto() { Name = "adm-ProtectedFromDeletion" },
                                }
                            },
                        }
                    }
                },
                CreateForm = new DirectoryObjectViewDto()
                {
                    Default = new DirectoryObjectViewSettingsDto()
                    {
                        NavigationLinksEnabled = false,
                        Sections = Array.Empty<DirectoryObjectViewSectionDtoBase>()
                    }
                },
                ModifyForm = new DirectoryObjectViewDto()
                {
                    Default = new DirectoryObjectViewSettingsDto()
                    {
                        NavigationLinksEnabled = true,
                        Sections = new DirectoryObjectViewSectionDtoBase[]
                        {
                            new DirectoryPropertiesSectionDto()
                            {
                                // The modify form adds "givenName", "sn" and "initials" before the
                                // three General attributes from the view page. It has no Exchange
                                // or Member Of section, and its Other section omits "whenCreated".
                                // Navigation links stay enabled, as on the view page. The create
                                // form above, by contrast, has navigation links disabled and
                                // `Array.Empty` as its sections, so code that walks its sections
                                // sees zero items rather than null.
                                Title = "Configuration.GeneralSectionTitle",

                                Editable = true,
                                Items = new DirectoryPropertiesSectionItemDto[]
                                {
                                    new DirectoryPropertiesSectionItemDto() { Name = "givenName" },
                                    new DirectoryPropertiesSectionItemDto() { Name = "sn" },
                                    new DirectoryPropertiesSectionItemDto() { Name = "initials" },
                                    new DirectoryPropertiesSectionItemDto() { Name = "displayName" },
                                    new DirectoryPropertiesSectionItemDto() { Name = "description" },
                                    new DirectoryPropertiesSectionItemDto() { Name = "mail" },
                                }
                            },
                            new DirectoryPropertiesSectionDto()
                            {
                                Title = "Configuration.AccountSectionTitle",

                                Editable = true,
                                Items = new DirectoryPropertiesSectionItemDto[]
                                {
                                    new DirectoryPropertiesSectionItemDto() { Name = "userPrincipalName" },
                                    new DirectoryPropertiesSectionItemDto() { Name = "sAMAccountName" },
                                }
                            },
                            new DirectoryPropertiesSectionDto()
                            {
                                Title = "Configuration.OtherSectionTitle",

                                Editable = true,
                                Items = new DirectoryPropertiesSectionItemDto[]
                                {
                                    new DirectoryPropertiesSectionItemDto() { Name = "seeAlso" },
                                    new DirectoryPropertiesSectionItemDto() { Name = "adm-ProtectedFromDeletion" },
                                }
                            },
                        }
                    }
                },
                RenameForm = new DirectoryObjectViewDto()
                {
                    Default = new DirectoryObjectViewSettingsDto()
                    {
                        NavigationLinksEnabled = false,
                        Sections = new DirectoryObjectViewSectionDtoBase[]
                        {
                            new DirectoryPropertiesSectionDto()
                            {
                                // The rename form puts "cn" alone in the first section and groups
                                // other naming attributes in a second section. The second section
                                // holds "displayName", "userPrincipalName", "sAMAccountName" and
                                // "mailNickname", all editable alongside the new name. Navigation
                                // links are off, matching the create form. "mailNickname" appears
                                // in no other layout built by this method.
                                Title = "Configuration.RenameSectionTitle",

                                Editable = true,
                                Items = new DirectoryPropertiesSectionItemDto[]
                                {
                                    new DirectoryPropertiesSectionItemDto() { Name = "cn" },
                                }
                            },
                            new DirectoryPropertiesSectionDto()
                            {
                                Title = "Configuration.RelatedPropertiesSectionTitle",

                                Editable = true,
                                Items = new DirectoryPropertiesSectionItemDto[]
                                {
                                    new DirectoryPropertiesSectionItemDto() { Name = "displayName" },
                                    new DirectoryPropertiesSectionItemDto() { Name = "userPrincipalName" },
                                    new DirectoryPropertiesSectionItemDto() { Name = "sAMAccountName" },
                                    new DirectoryPropertiesSectionItemDto() { Name = "mailNickname" },
                                }
                            },
                        }
                    }
                },
            };
        }
    }
}
