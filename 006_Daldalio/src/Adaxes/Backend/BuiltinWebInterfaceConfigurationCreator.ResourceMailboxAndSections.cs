/*
 * Builds the built-in web interface configuration objects: the create form for resource mailboxes
 * and default Exchange, Microsoft 365 and member-of sections. The Exchange path runs from
 * CreateExchangePropertiesSection through CreateRecipientTypeSettings into the virtual
 * CreateExchangePropertiesSettings switch, which hands each recipient type to a per-type builder;
 * the mailbox builder assembles its result from small static helpers. Every call returns freshly
 * built objects, so callers can change what they get without touching other results. Several
 * members are virtual, and two of them return null here, so subclasses decide what those sections
 * contain and callers must allow for null.
 */
using System.Linq;
using System.Collections.Generic;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Microsoft365;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Backend
{
    abstract partial class BuiltinWebInterfaceConfigurationCreator
        : BuiltinWebInterfaceConfigurationCreatorBase
    {
        /// <summary>
        /// Builds two section lists and returns them as the Default and Azure views. They differ in
        /// their general section and in the Other section, which only Default has. section3 and
        /// section4 are single instances placed in both arrays, so changing one of them later
        /// changes both views.
        /// </summary>
        internal static DirectoryObjectViewDto CreateCreateFormForResourceMailbox()
        {
            // General section for the Default view. It offers mailNickname and description, which
            // section2 leaves out.
            DirectoryPropertiesSectionDto section1 = new DirectoryPropertiesSectionDto
            {
                Title = "Configuration.GeneralSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items = new DirectoryPropertiesSectionItemDto[]
                {
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "cn",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "mailNickname",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "msExchResourceCapacity",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "physicalDeliveryOfficeName",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "telephoneNumber",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "description",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "adm-ProtectedFromDeletion",
                    }
                }
            };
            // General section for the Azure view, with the same title as section1. It has mail
            // where section1 has mailNickname and has no description item, so it holds six items
            // against section1's seven.
            DirectoryPropertiesSectionDto section2 = new DirectoryPropertiesSectionDto
            {
                Title = "Configuration.GeneralSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items = new DirectoryPropertiesSectionItemDto[]
                {
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "cn",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "mail",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "msExchResourceCapacity",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "physicalDeliveryOfficeName",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "telephoneNumber",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "adm-ProtectedFromDeletion",
                    }
                }
            };
            // Address fields, collapsed at first because HiddenByDefault is true. This same
            // instance is also put in otherSections.
            DirectoryPropertiesSectionDto section3 = new DirectoryPropertiesSectionDto
            {
                Title = "Configuration.AddressSectionTitle",
                Description = null,
                HiddenByDefault = true,
                Editable = true,
                Items = new DirectoryPropertiesSectionItemDto[]
                {
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "streetAddress",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "l",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "st",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "postalCode",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "c",
                    }
                }
            };
            // Department and company, also collapsed at first and shared by both views.
            DirectoryPropertiesSectionDto section4 = new DirectoryPropertiesSectionDto
            {
                Title = "Configuration.OrganizationSectionTitle",
                Description = null,
                HiddenByDefault = true,
                Editable = true,
                Items = new DirectoryPropertiesSectionItemDto[]
                {
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "department",
                    },
                    new DirectoryPropertiesSectionItemDto
                    {
                        Name = "company",
                    }
                }
            };
            // Default view order: general (section1), address, organization, an inline Other
            // section and additional properties. section2 is not in this list.
            DirectoryObjectViewSectionDtoBase[] sections = new DirectoryObjectViewSectionDtoBase[]
            {
                section1,
                section3,
                section4,
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.OtherSectionTitle",
                    Editable = true,
                    HiddenByDefault = true,
                    Items = new DirectoryPropertiesSectionItemDto[]
                    {
                        new DirectoryPropertiesSectionItemDto
                        {
                            // homeMDB and seeAlso appear only in the Default view, because the
                            // inline Other section is built only in this array.
                            Name = "homeMDB",
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "seeAlso",
                        }
                    }
                },
                new AdditionalPropertiesSectionDto()
                {
                    Title = "Configuration.AdditionalPropertiesSectionTitle",
                    Description = null,
                    HiddenByDefault = true
                }
            };
            // Azure view: section2 in place of section1, the shared address and organization
            // sections, and its own AdditionalPropertiesSectionDto instance. It has no Other
            // section, so it holds four entries against Default's five.
            DirectoryObjectViewSectionDtoBase[] otherSections = new DirectoryObjectViewSectionDtoBase[]
            {
                section2,
                section3,
                section4,
                new AdditionalPropertiesSectionDto()
                {
                    Title = "Configuration.AdditionalPropertiesSectionTitle",
                    Description = null,
                    HiddenByDefault = true
                }
            };
            // Both views turn navigation links off and differ only in the section arrays built
            // above.
            return new DirectoryObjectViewDto
            {
                Default = new DirectoryObjectViewSettingsDto
                {
                    NavigationLinksEnabled = false,
                    Sections = sections
                },
                Azure = new DirectoryObjectViewSettingsDto
                {
                    NavigationLinksEnabled = false,
                    Sections = otherSections
                }
            };
        }

        /// <summary>
        /// Returns null in this class, so subclasses supply the service account configuration, and
        /// callers of the base must allow for a null result.
        /// </summary>
        protected virtual Models.WebApp.WebInterfaceConfiguration.Common.ObjectTypeConfigurationDto CreateFormsAndViewsForServiceAccount(string objectType)
        {
            return null;
        }

        /// <summary>
        /// A null title falls back to the ExchangePropertiesSectionTitle resource key. The array is
        /// accepted where CreateRecipientTypeSettings takes IReadOnlyCollection because arrays
        /// implement that interface.
        /// </summary>
        protected ExchangePropertiesSectionDto CreateExchangePropertiesSection(ExchangePropertiesRecipientType[] recipientTypes, string title = null)
        {
            return new ExchangePropertiesSectionDto()
            {
                Title = title ?? "Configuration.ExchangePropertiesSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                RecipientTypeSettings = CreateRecipientTypeSettings(recipientTypes)
            };
        }

        /// <summary>
        /// Returns null here regardless of isCreateForm; overrides decide whether a membership type
        /// section exists.
        /// </summary>
        protected virtual MembershipTypeSectionDto CreateMembershipTypeSection(bool isCreateForm)
        {
            return null;
        }

        /// <summary>
        /// Builds one entry for each input type whose settings builder returns non-null, in input
        /// order, so the result can be shorter than the input or empty. For example, UserMailbox
        /// plus a type not handled by the switch gives a one-element array. A duplicate type gives
        /// a duplicate entry, and a null collection throws at Count.
        /// </summary>
        private ExchangePropertiesSettingsRecipientTypeDto[] CreateRecipientTypeSettings(IReadOnlyCollection<ExchangePropertiesRecipientType> recipientTypes)
        {
            // Capacity is set to the input count, the largest size the result can reach.
            var result = new List<ExchangePropertiesSettingsRecipientTypeDto>(recipientTypes.Count);
            foreach(var type in recipientTypes)
            {
                // Types without settings are skipped before IsExchangePropertiesSettingsEnabled is
                // called, so that check only runs for entries that are kept.
                var typeSettings = CreateExchangePropertiesSettings(type);
                if(typeSettings != null)
                {
                    result.Add(new ExchangePropertiesSettingsRecipientTypeDto()
                    {
                        RecipientType = type,
                        Enabled = IsExchangePropertiesSettingsEnabled(type),
                        ExchangePropertiesSettings = typeSettings,
                    });
                }
            }
            // Copies the list into an array, which is the shape the recipient type settings take
            // in the section DTO.
            return result.ToArray();
        }

        /// <summary>
        /// Microsoft 365 section with tenant, location, sign-in status, account creation and
        /// licenses all enabled. The visible-licenses and customized-SKU lists start as empty
        /// arrays rather than null.
        /// </summary>
        protected virtual M365PropertiesSectionDto CreateMicrosoft365PropertiesSection()
        {
            return new M365PropertiesSectionDto()
            {
                Title = "Configuration.Office365SectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Parameters = new M365PropertiesSettingsDto
                {
                    TenantEnabled = true,
                    LocationEnabled = true,
                    SignInStatusEnabled = true,
                    CreateAccountEnabled = true,
                    Licenses = new M365LicensesSettingsDto
                    {
                        Enabled = true,
                        VisibleLicenses = System.Array.Empty<string>(),
                        CustomizedSkus = System.Array.Empty<M365SkuSettingsDto>()
                    }
                },
            };
        }

        /// <summary>
        /// Member-of section for contacts with add, remove and multiple selection enabled. Indirect
        /// membership is shown with preview and select. Criteria and the two column settings are
        /// new default instances, not null.
        /// </summary>
        protected virtual MemberOfSectionDto CreateContactMemberOfSection()
        {
            return new MemberOfSectionDto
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
                }
            };
        }

        /// <summary>
        /// Passes only MailEnabledContact, so the section holds at most one recipient type entry
        /// and uses the default Exchange section title.
        /// </summary>
        protected virtual ExchangePropertiesSectionDto CreateExchangePropertiesSectionForContact()
        {
            var types = new[]
            {
                ExchangePropertiesRecipientType.MailEnabledContact,
            };
            return CreateExchangePropertiesSection(types);
        }

        /// <summary>
        /// Maps each recipient type to its settings builder. MailEnabledUser, MailEnabledContact
        /// and PublicFolder share one builder that receives the type, and RoomMailbox and
        /// EquipmentMailbox share the resource builder. Any other value returns null, which makes
        /// CreateRecipientTypeSettings drop that type, so overriding this method changes which
        /// types appear in a section.
        /// </summary>
        protected virtual ExchangePropertiesSettingsDto CreateExchangePropertiesSettings(ExchangePropertiesRecipientType recipientType)
        {
            switch(recipientType)
            {
                // UserMailbox is the only case routed to the full mailbox builder below.
                case ExchangePropertiesRecipientType.UserMailbox:
                    return CreateExchangePropertiesSettingsForMailbox();
                case ExchangePropertiesRecipientType.MailEnabledUser:
                    return CreateExchangePropertiesSettingsForUserAndContact(ExchangePropertiesRecipientType.MailEnabledUser);
                case ExchangePropertiesRecipientType.MailEnabledContact:
                    return CreateExchangePropertiesSettingsForUserAndContact(ExchangePropertiesRecipientType.MailEnabledContact);
                case ExchangePropertiesRecipientType.PublicFolder:
                    return CreateExchangePropertiesSettingsForUserAndContact(ExchangePropertiesRecipientType.PublicFolder);
                case ExchangePropertiesRecipientType.MailEnabledGroup:
                    return CreateExchangePropertiesSettingsForGroup();
                case ExchangePropertiesRecipientType.SharedMailbox:
                    return CreateExchangePropertiesSettingsForSharedMailbox();
                case ExchangePropertiesRecipientType.RoomMailbox:
                    return CreateExchangePropertiesSettingsForResourceMailbox(ExchangePropertiesRecipientType.RoomMailbox);
                case ExchangePropertiesRecipientType.EquipmentMailbox:
                    return CreateExchangePropertiesSettingsForResourceMailbox(ExchangePropertiesRecipientType.EquipmentMailbox);
                case ExchangePropertiesRecipientType.LinkedMailbox:
                    return CreateExchangePropertiesSettingsForLinkedMailbox();
                // Unhandled enum values end up here and are left out of the section, not reported
                // as errors.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Full settings for user mailboxes: general, email addresses, usage, mail tip, delegation,
        /// automatic replies, mailbox features and calendar permissions. Each part comes from a
        /// helper call that builds new objects, so results from separate calls share no instances.
        /// </summary>
        protected virtual ExchangePropertiesSettingsDto CreateExchangePropertiesSettingsForMailbox()
        {
            return new ExchangePropertiesSettingsDto()
            {
                General = CreateExchangeGeneral(ExchangePropertiesRecipientType.UserMailbox),
                EmailAddresses = CreateExchangeEmailAddresses(ExchangePropertiesRecipientType.UserMailbox),
                MailboxUsage = CreateExchangeMailboxUsage(),
                MailTip = new ExchangeMailTipSettingsDto
                {
                    Enabled = true
                },
                Delegation = CreateExchangeDelegation(),
                AutomaticReplies = CreateExchangeAutomaticReplies(),
                MailboxFeatures = new ExchangeMailboxFeaturesSettingsDto
                {
                    Policies = CreateExchangePolicies(),
                    Features = CreateExchangeFeatures(),
                    MailFlowSettings = CreateExchangeMailFlow()
                },
                CalendarPermissions = new ExchangeCalendarPermissionsSettingsDto()
                {
                    Enabled = true
                }
            };
        }

        /// <summary>
        /// Mail flow settings with forwarding, recipient limits, both message size limits and both
        /// accept and reject restrictions enabled.
        /// </summary>
        private static ExchangeMailFlowSettingsDto CreateExchangeMailFlow()
        {
            return new ExchangeMailFlowSettingsDto
            {
                DeliveryOptions = new ExchangeDeliveryOptionsSettingsDto
                {
                    ForwardingAddressEnabled = true,
                    RecipientsLimitsEnabled = true,
                },
                MessageSizeRestrictions = new ExchangeMessageSizeRestrictionsSettingsDto
                {
                    MaxReceivingMessageSizeEnabled = true,
                    MaxSendingMessageSizeEnabled = true,
                },
                MessageDeliveryRestrictions = new ExchangeMessageDeliveryRestrictionsSettingsDto
                {
                    AcceptMessagesFromEnabled = true,
                    RejectMessagesFromEnabled = true,
                }
            };
        }

        /// <summary>
        /// Usage settings with usage info, last logon, storage quotas and deleted-items retention
        /// all enabled.
        /// </summary>
        private static ExchangeMailboxUsageSettingsDto CreateExchangeMailboxUsage()
        {
            return new ExchangeMailboxUsageSettingsDto()
            {
                UsageInfoEnabled = true,
                LastLogonEnabled = true,
                StorageQuotasEnabled = true,
                DeletedItemsRetentionEnabled = true
            };
        }

        /// <summary>
        /// Protected and static, so subclasses can reuse it without an instance. All seven
        /// automatic reply options are enabled, including the calendar-blocking and meeting-decline
        /// options.
        /// </summary>
        protected static ExchangeAutomaticRepliesSettingsDto CreateExchangeAutomaticReplies()
        {
            return new ExchangeAutomaticRepliesSettingsDto
            {
                AutomaticRepliesSwitchEnabled = true,
                InsideMyOrganizationEnabled = true,
                OutsideMyOrganizationEnabled = true,
                TimePeriodEnabled = true,
                BlockCalendarEnabled = true,
                AutoDeclineNewInvitationsEnabled = true,
                DeclineAllMeetingsEnabled = true
            };
        }

        /// <summary>
        /// Enables the email address list and policy-based auto-update. Address types are
        /// restricted to the specific type set, which here is SMTP only, whatever type is passed
        /// in.
        /// </summary>
        protected virtual ExchangeEmailAddressesSettingsDto CreateExchangeEmailAddresses(ExchangePropertiesRecipientType type)
        {
            return new ExchangeEmailAddressesSettingsDto()
            {
                EmailAddressesEnabled = true,
                AutoUpdateBasedOnPolicyEnabled = true,
                AddressTypes = new ExchangeEmailAddressTypesSettingsDto()
                {
                    UseSpecificTypes = true,
                    SpecificTypes = ExchangeEmailAddressTypes.Smtp
                }
            };
        }

        /// <summary>
        /// Policy settings with managed folder, sharing, role assignment, retention and address
        /// book policies all enabled.
        /// </summary>
        private static ExchangePoliciesSettingsDto CreateExchangePolicies()
        {
            return new ExchangePoliciesSettingsDto
            {
                ManagedFolderPolicyEnabled = true,
                SharingPolicyEnabled = true,
                RoleAssignmentPolicyEnabled = true,
                RetentionPolicyEnabled = true,
                AddressBookPolicyEnabled = true,
            };
        }

        /// <summary>
        /// Feature settings with every protocol, archiving and hold option enabled. The mobile
        /// device allow, block, wipe and delete operations are also enabled.
        /// </summary>
        private static ExchangeFeaturesSettingsDto CreateExchangeFeatures()
        {
            return new ExchangeFeaturesSettingsDto
            {
                OutlookWebAppEnabled = true,
                ExchangeActiveSyncEnabled = true,
                OwaForDevicesEnabled = true,
                UnifiedMessagingEnabled = true,
                MapiEnabled = true,
                Pop3Enabled = true,
                ImapEnabled = true,
                ArchivingEnabled = true,
                RetentionHoldEnabled = true,
                LitigationHoldEnabled = true,
                MobileDevicesEnabled = true,
                MobileDevicesSettings = new ExchangeMobileDevicesSettingsDto()
                {
                    AllowOperationEnabled = true,
                    BlockOperationEnabled = true,
                    WipeOperationEnabled = true,
                    DeleteOperationEnabled = true,
                }
            };
        }

        /// <summary>
        /// Most flags are fixed, and SimpleDisplayNameEnabled is always false. LinkedMailboxEnabled
        /// is true only for UserMailbox and LinkedMasterAccountEnabled only for LinkedMailbox, so
        /// any other type leaves both false.
        /// </summary>
        private static ExchangeGeneralPropertiesSettingsDto CreateExchangeGeneral(ExchangePropertiesRecipientType type)
        {
            return new ExchangeGeneralPropertiesSettingsDto()
            {
                AliasEnabled = true,
                SimpleDisplayNameEnabled = false,
                HideFromExAddressListEnabled = true,
                MailboxDatabaseEnabled = true,
                ArchiveDatabaseEnabled = true,
                CustomAttributesEnabled = true,
                LinkedMailboxEnabled = type == ExchangePropertiesRecipientType.UserMailbox,
                LinkedMasterAccountEnabled = type == ExchangePropertiesRecipientType.LinkedMailbox,
            };
        }

        /// <summary>
        /// Delegation settings with send-as, send-on-behalf and full access enabled. Within full
        /// access, auto-mapping control is enabled while the option to hide default delegates is
        /// disabled.
        /// </summary>
        private static ExchangeDelegationSettingsDto CreateExchangeDelegation()
        {
            return new ExchangeDelegationSettingsDto
            {
                SendAsEnabled = true,
                SendOnBehalfOfEnabled = true,
                FullAccessEnabled = true,
                FullAccessSettings = new ExchangeFullAccessSettingsDto
                {
                    AllowControlAutoMappingFeatureEnabled = true,
                    DoNotShowDefaultDelegatesEnabled = false,
                }
            };
        }

    }
}
