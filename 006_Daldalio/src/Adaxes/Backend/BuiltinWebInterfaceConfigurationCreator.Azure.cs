/*
 * Builds the built-in web interface layout for user objects in its Azure form: four arrays of
 * sections that list which directory properties are shown when a user is viewed, created, modified
 * or renamed. One private method of the partial class fills all four arrays through out
 * parameters, building every section in place from literal property names and title keys. It reads
 * no fields and keeps no state; besides constructing DTOs it only calls the class's own Exchange
 * and Microsoft 365 section builders, so calling it twice yields two independent sets of arrays.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Backend
{
    internal abstract partial class BuiltinWebInterfaceConfigurationCreator
    {
        /// <summary>
        /// Returns four layouts at once through out parameters, so the caller receives all of them
        /// from a single call and the compiler forces every one to be assigned before the method
        /// returns. Each array holds section DTOs in a fixed sequence. The arrays differ in which
        /// sections they contain and where they place a given property. For example,
        /// "physicalDeliveryOfficeName" sits under General in view and modify but under
        /// Organization in create. A change to one layout therefore does not carry over to the
        /// other three.
        /// </summary>
        private void CreateFormsAndViewsForUserAzure(
            out DirectoryObjectViewSectionDtoBase[] view,
            out DirectoryObjectViewSectionDtoBase[] create,
            out DirectoryObjectViewSectionDtoBase[] modify,
            out DirectoryObjectViewSectionDtoBase[] rename)
        {
            // The view layout has eight sections: four editable property sections, then a
            // member-of section, then the Exchange and Microsoft 365 sections from helper calls,
            // and last an "Other" section. The member-of section switches on adding and removing
            // groups and multiple selection. Indirect membership is made visible with
            // preview-and-select. The criteria and both column settings are left as freshly
            // constructed DTOs with no properties set here.
            view = [
                new DirectoryPropertiesSectionDto()
                {
                    // Titles are dotted keys rather than literal captions. The same key, such as
                    // this General one, recurs in the create and modify layouts even though each
                    // lists different properties under it.
                    Title = "Configuration.GeneralSectionTitle",
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // View's General section lists five properties: description, office,
                            // telephone number, mail and web page. Of these, "mail" and
                            // "wWWHomePage" appear in no other layout in this method. A user
                            // cannot enter them on create or modify unless they are added there
                            // too.
                            Name = "description"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "physicalDeliveryOfficeName"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "telephoneNumber"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "mail",
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "wWWHomePage",
                        },
                    ]
                },
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.AccountSectionTitle",
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // The Account section has the same two items in view and modify, while
                            // create swaps "userPrincipalName" for "unicodePwd". That leaves
                            // "userPrincipalName" to create's General section.
                            Name = "userPrincipalName"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "userAccountControl"
                        },
                    ]
                },
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.OrganizationSectionTitle",
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // View's Organization section lists seven items and matches modify's
                            // item for item. Create's version adds "physicalDeliveryOfficeName" as
                            // an eighth item.
                            Name = "title"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "department"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "company"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "manager"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "employeeType"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "employeeID"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "employeeHireDate"
                        },
                    ]
                },
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.ContactInfoSectionTitle",
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // The contact section exists only in view; it combines the two phone
                            // numbers that modify keeps under Telephones with the
                            // "wkfield-address" item. That item is not used anywhere else in this
                            // method.
                            Name = "mobile"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "facsimileTelephoneNumber"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "wkfield-address",
                        },
                    ]
                },
                new MemberOfSectionDto
                {
                    Title = "Configuration.MemberOfSectionTitle",
                    ManageMemberOfSettings = new ManageMemberOfSettingsDto()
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
                },
                CreateExchangePropertiesSection(
                    [
                        ExchangePropertiesRecipientType.UserMailbox,
                        ExchangePropertiesRecipientType.MailEnabledUser,
                        ExchangePropertiesRecipientType.MailUniversalSecurityGroup,
                    ], null),
                CreateMicrosoft365PropertiesSection(),
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.OtherSectionTitle",
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // "whenCreated" is listed only in the view layout.
                            // "adm-ProtectedFromDeletion" appears in all three property layouts
                            // but in different sections: Other here and in modify, General in
                            // create.
                            Name = "whenCreated"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "adm-ProtectedFromDeletion"
                        },
                    ]
                }
            ];

            // The create layout has six sections. General and Account do not set HiddenByDefault,
            // while the last four set it to true. So a new-user form built from this array starts
            // with Organization, Address, Telephones and Additional Properties flagged as hidden.
            // Unlike view and modify, it has no Exchange or Microsoft 365 section and ends with an
            // AdditionalPropertiesSectionDto that carries no explicit item list.
            create = [
                new DirectoryPropertiesSectionDto()
                {
                    // Create's General section lists five properties. It is the only layout where
                    // "cn" and "userPrincipalName" share a section with "givenName" and "sn", next
                    // to the deletion protection flag.
                    Title = "Configuration.GeneralSectionTitle",
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "givenName"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "sn"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "cn"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "userPrincipalName"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "adm-ProtectedFromDeletion"
                        },
                    ],
                },
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.AccountSectionTitle",
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // "unicodePwd" appears only in the create layout. Neither modify nor
                            // rename lists it, so none of the other three arrays includes a
                            // password field.
                            Name = "unicodePwd"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "userAccountControl"
                        },
                    ]
                },
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.OrganizationSectionTitle",
                    HiddenByDefault = true,
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // This is the first section with HiddenByDefault set. It holds eight
                            // organization items and is the one place office location is grouped
                            // with organization data rather than General.
                            Name = "title"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "department"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "company"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "physicalDeliveryOfficeName"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "manager"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "employeeType"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "employeeID"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "employeeHireDate"
                        },
                    ]
                },
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.AddressSectionTitle",
                    HiddenByDefault = true,
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // The address block uses the short names "streetAddress", "l", "st",
                            // "postalCode" and "c". Modify lists the same five in the same
                            // sequence, without the hidden flag. View has no address section of
                            // its own.
                            Name = "streetAddress"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "l"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "st"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "postalCode"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "c"
                        },
                    ]
                },
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.TelephonesSectionTitle",
                    HiddenByDefault = true,
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // In create, all three phone numbers sit in this hidden Telephones
                            // section. Modify splits them, putting "telephoneNumber" in General
                            // and only "mobile" and "facsimileTelephoneNumber" here.
                            Name = "telephoneNumber"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "mobile"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "facsimileTelephoneNumber"
                        },
                    ]
                },
                new AdditionalPropertiesSectionDto
                {
                    Title = "Configuration.AdditionalPropertiesSectionTitle",
                    HiddenByDefault = true,
                },
            ];

            // The modify layout has seven sections. None sets HiddenByDefault, so every section
            // keeps the DTO's default. It repeats the Microsoft 365 section from view but has no
            // Exchange or member-of section. Its final Other section holds only the deletion
            // protection flag, because "whenCreated" is not offered here.
            modify = [
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.GeneralSectionTitle",
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // Modify's General section mixes the name parts "givenName" and "sn"
                            // with description, office and telephone. It totals five items, but
                            // not the same five as view's General.
                            Name = "givenName"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "sn"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "description"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "physicalDeliveryOfficeName"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "telephoneNumber"
                        },
                    ]
                },
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.AccountSectionTitle",
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // The Account section matches view exactly, so "userPrincipalName" can
                            // be edited here as well as set in create.
                            Name = "userPrincipalName"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "userAccountControl"
                        },
                    ]
                },
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.OrganizationSectionTitle",
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // This is identical to view's Organization list of seven items,
                            // without the office location that create adds.
                            Name = "title"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "department"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "company"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "manager"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "employeeType"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "employeeID"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "employeeHireDate"
                        },
                    ]
                },
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.AddressSectionTitle",
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // These are the same five address items and order as create's Address
                            // section, but visible by default here since HiddenByDefault is not
                            // set.
                            Name = "streetAddress"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "l"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "st"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "postalCode"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "c"
                        },
                    ]
                },
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.TelephonesSectionTitle",
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // Only two phone items remain here, because "telephoneNumber" has
                            // moved to modify's General section. A phone field added to one of
                            // these sections should not also be added to the other.
                            Name = "mobile"
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "facsimileTelephoneNumber"
                        },
                    ]
                },
                CreateMicrosoft365PropertiesSection(),
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.OtherSectionTitle",
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // The Other section here has one item, against view's two;
                            // "whenCreated" is left out of the modify form.
                            Name = "adm-ProtectedFromDeletion"
                        },
                    ]
                }
            ];

            // The rename layout has two sections. The first holds only "cn"; the second groups
            // three related name properties that the rename form can edit alongside it.
            rename = [
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.RenameSectionTitle",
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // "cn" is listed only in create and rename, and here it is the rename
                            // section's only item.
                            Name = "cn"
                        },
                    ]
                },
                new DirectoryPropertiesSectionDto()
                {
                    Title = "Configuration.RelatedPropertiesSectionTitle",
                    Editable = true,
                    Items = [
                        new DirectoryPropertiesSectionItemDto
                        {
                            // The related properties are "givenName", "sn" and "userPrincipalName"
                            // in that order. All three also appear in create's General section,
                            // and this section is likewise marked editable.
                            Name = "givenName",
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "sn",
                        },
                        new DirectoryPropertiesSectionItemDto
                        {
                            Name = "userPrincipalName",
                        },
                    ]
                }
            ];
        }
    }
}
