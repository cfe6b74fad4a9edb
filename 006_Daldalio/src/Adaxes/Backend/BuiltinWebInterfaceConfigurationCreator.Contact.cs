/*
 * Builds the built-in web interface configuration for directory contact objects. It covers the
 * object view plus the create, modify and rename forms, each described as an ordered array of
 * sections whose items name directory properties. The method fills four local section arrays and
 * then wraps each one in a DirectoryObjectViewDto that sets only its Default settings. The object
 * view gets two of its sections from other members of this partial class and uses the shared
 * PhoneLinkPrefixDefault for its phone items. Null entries are filtered out of every array before
 * it is stored.
 */
using System.Linq;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Backend
{
    internal abstract partial class BuiltinWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreatorBase
    {
        #region ForForms

        /// <summary>
        /// Apart from the two section helpers called for the object view, every section and item
        /// DTO is created with new inside this method. A maintainer editing one form's arrays
        /// therefore never touches another form's objects, even where the same property name
        /// appears in both.
        /// </summary>
        private ObjectTypeConfigurationDto CreateFormsAndViewsForContact()
        {
            // Sections for the object view, in display order. There are seven entries: five inline
            // property sections, plus the two helper results placed between Address and Other.
            // Only this array gives items parameters. Phone items get
            // DirectoryPropertiesSectionItemPhoneParamsDto with DisplaySecondaryProperty and
            // LinkPrefix set, and wWWHomePage gets the primary/secondary params. The create and
            // modify forms list the same names as plain items. If a helper yields null, the filter
            // at the return drops it, and the remaining sections keep their relative order.
            var sections = new DirectoryObjectViewSectionDtoBase[]
                {
                    new DirectoryPropertiesSectionDto
                    {
                        // Of the name properties, the view's General section shows only
                        // displayName; initials and the other name parts are in the Other section
                        // below, which is also the only place whenCreated appears. The Address
                        // section that follows uses a single wkfield-address item. The create and
                        // modify forms list streetAddress, l, st, postalCode and c separately
                        // instead, each keeping postOfficeBox.
                        Title = "Configuration.GeneralSectionTitle", Editable = true,
                        Items = new[]
                            {
                                new DirectoryPropertiesSectionItemDto { Name = "displayName" },
                                new DirectoryPropertiesSectionItemDto { Name = "description" },
                                new DirectoryPropertiesSectionItemDto { Name = "physicalDeliveryOfficeName" },
                                new DirectoryPropertiesSectionItemDto { Name = "telephoneNumber", Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto { DisplaySecondaryProperty = true, LinkPrefix = PhoneLinkPrefixDefault }},
                                new DirectoryPropertiesSectionItemDto { Name = "mail" },
                                new DirectoryPropertiesSectionItemDto { Name = "wWWHomePage", Parameters = new DirectoryPropertiesSectionItemPrimarySecondaryParamsDto { DisplaySecondaryProperty = true } }
                            }
                    },
                    new DirectoryPropertiesSectionDto
                    {
                        Title = "Configuration.OrganizationSectionTitle", Editable = true,
                        Items = new[]
                            {
                                new DirectoryPropertiesSectionItemDto { Name = "title" },
                                new DirectoryPropertiesSectionItemDto { Name = "department" },
                                new DirectoryPropertiesSectionItemDto { Name = "company" },
                                new DirectoryPropertiesSectionItemDto { Name = "manager" },
                                new DirectoryPropertiesSectionItemDto { Name = "assistant" },
                                new DirectoryPropertiesSectionItemDto { Name = "secretary" }
                            }
                    },
                    new DirectoryPropertiesSectionDto
                    {
                        Title = "Configuration.TelephonesSectionTitle", Editable = true,
                        Items = new[]
                            {
                                new DirectoryPropertiesSectionItemDto { Name = "mobile", Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto { DisplaySecondaryProperty = true, LinkPrefix = PhoneLinkPrefixDefault }},
                                new DirectoryPropertiesSectionItemDto { Name = "homePhone", Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto { DisplaySecondaryProperty = true, LinkPrefix = PhoneLinkPrefixDefault }},
                                new DirectoryPropertiesSectionItemDto { Name = "facsimileTelephoneNumber", Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto { DisplaySecondaryProperty = true, LinkPrefix = PhoneLinkPrefixDefault }},
                                new DirectoryPropertiesSectionItemDto { Name = "pager", Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto { DisplaySecondaryProperty = true, LinkPrefix = PhoneLinkPrefixDefault }},
                                new DirectoryPropertiesSectionItemDto { Name = "ipPhone", Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto { DisplaySecondaryProperty = true, LinkPrefix = PhoneLinkPrefixDefault }},
                                new DirectoryPropertiesSectionItemDto { Name = "info" }
                            }
                    },
                    new DirectoryPropertiesSectionDto
                    {
                        Title = "Configuration.AddressSectionTitle", Editable = true,
                        Items = new[]
                            {
                                new DirectoryPropertiesSectionItemDto { Name = "wkfield-address" },
                                new DirectoryPropertiesSectionItemDto { Name = "postOfficeBox" }
                            }
                    },
                    CreateContactMemberOfSection(),
                    CreateExchangePropertiesSectionForContact(),
                    new DirectoryPropertiesSectionDto
                    {
                        Title = "Configuration.OtherSectionTitle", Editable = true,
                        Items = new[]
                            {
                                new DirectoryPropertiesSectionItemDto { Name = "initials" },
                                new DirectoryPropertiesSectionItemDto { Name = "personalTitle" },
                                new DirectoryPropertiesSectionItemDto { Name = "middleName" },
                                new DirectoryPropertiesSectionItemDto { Name = "generationQualifier" },
                                new DirectoryPropertiesSectionItemDto { Name = "seeAlso" },
                                new DirectoryPropertiesSectionItemDto { Name = "whenCreated" }
                            }
                    }
                };

            // Sections for the create form. Only General and Organization start visible.
            // Telephones, Address, Other and the trailing AdditionalPropertiesSectionDto set
            // HiddenByDefault, and that section is the only inline additional-properties section
            // in this method. The form has no other* phone properties, no assistant or secretary,
            // and no info. It does include cn, which the modify form leaves out and the rename
            // form gives a section of its own.
            var createFormSections = new DirectoryObjectViewSectionDtoBase[]
            {
                new DirectoryPropertiesSectionDto
                {
                    // Where and ToArray at the return keep array order, so givenName, sn and
                    // initials stay ahead of cn here. physicalDeliveryOfficeName sits in
                    // Organization in this form, not in General as in the view and modify form.
                    // displayName is moved down to the hidden Other section.
                    Title = "Configuration.GeneralSectionTitle", Editable = true,
                    Items = new[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "givenName" },
                        new DirectoryPropertiesSectionItemDto { Name = "sn" },
                        new DirectoryPropertiesSectionItemDto { Name = "initials" },
                        new DirectoryPropertiesSectionItemDto { Name = "cn" },
                        new DirectoryPropertiesSectionItemDto { Name = "telephoneNumber" },
                        new DirectoryPropertiesSectionItemDto { Name = "mail" },
                        new DirectoryPropertiesSectionItemDto { Name = "wWWHomePage" },
                        new DirectoryPropertiesSectionItemDto { Name = "description" }
                    }
                },
                new DirectoryPropertiesSectionDto
                {
                    Title = "Configuration.OrganizationSectionTitle", Editable = true,
                    Items = new[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "company" },
                        new DirectoryPropertiesSectionItemDto { Name = "department" },
                        new DirectoryPropertiesSectionItemDto { Name = "title" },
                        new DirectoryPropertiesSectionItemDto { Name = "physicalDeliveryOfficeName" },
                        new DirectoryPropertiesSectionItemDto { Name = "manager" }
                    }
                },
                new DirectoryPropertiesSectionDto
                {
                    Title = "Configuration.TelephonesSectionTitle", HiddenByDefault = true, Editable = true,
                    Items = new[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "mobile" },
                        new DirectoryPropertiesSectionItemDto { Name = "homePhone" },
                        new DirectoryPropertiesSectionItemDto { Name = "facsimileTelephoneNumber" },
                        new DirectoryPropertiesSectionItemDto { Name = "pager" },
                        new DirectoryPropertiesSectionItemDto { Name = "ipPhone" }
                    }
                },
                new DirectoryPropertiesSectionDto
                {
                    Title = "Configuration.AddressSectionTitle", HiddenByDefault = true, Editable = true,
                    Items = new[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "streetAddress" },
                        new DirectoryPropertiesSectionItemDto { Name = "postOfficeBox" },
                        new DirectoryPropertiesSectionItemDto { Name = "l" },
                        new DirectoryPropertiesSectionItemDto { Name = "st" },
                        new DirectoryPropertiesSectionItemDto { Name = "postalCode" },
                        new DirectoryPropertiesSectionItemDto { Name = "c" }
                    }
                },
                new DirectoryPropertiesSectionDto
                {
                    Title = "Configuration.OtherSectionTitle", HiddenByDefault = true, Editable = true,
                    Items = new[]
                    {
                        new DirectoryPropertiesSectionItemDto { Name = "displayName" },
                        new DirectoryPropertiesSectionItemDto { Name = "personalTitle" },
                        new DirectoryPropertiesSectionItemDto { Name = "middleName" },
                        new DirectoryPropertiesSectionItemDto { Name = "generationQualifier" },
                        new DirectoryPropertiesSectionItemDto { Name = "seeAlso" }
                    }
                },
                new AdditionalPropertiesSectionDto { Title = "Configuration.AdditionalPropertiesSectionTitle", HiddenByDefault = true }
            };

            // Sections for the modify form; none are hidden by default. Each single-valued phone
            // property is followed by its other* counterpart: telephoneNumber by otherTelephone,
            // mobile by otherMobile, homePhone by otherHomePhone, and so on through ipPhone.
            // wWWHomePage is followed by Url. The view lists only the primary items, with
            // DisplaySecondaryProperty set on them.
            var modifyFormSections = new DirectoryObjectViewSectionDtoBase[]
                {
                    new DirectoryPropertiesSectionDto
                    {
                        // The name parts givenName, sn, initials and displayName are grouped here
                        // ahead of the contact details. Because displayName is in General, the
                        // Other section below lists only personalTitle, middleName,
                        // generationQualifier and seeAlso. cn does not appear anywhere in this
                        // form.
                        Title = "Configuration.GeneralSectionTitle", Editable = true,
                        Items = new[]
                            {
                                new DirectoryPropertiesSectionItemDto { Name = "givenName" },
                                new DirectoryPropertiesSectionItemDto { Name = "sn" },
                                new DirectoryPropertiesSectionItemDto { Name = "initials" },
                                new DirectoryPropertiesSectionItemDto { Name = "displayName" },
                                new DirectoryPropertiesSectionItemDto { Name = "description" },
                                new DirectoryPropertiesSectionItemDto { Name = "physicalDeliveryOfficeName" },
                                new DirectoryPropertiesSectionItemDto { Name = "telephoneNumber" },
                                new DirectoryPropertiesSectionItemDto { Name = "otherTelephone" },
                                new DirectoryPropertiesSectionItemDto { Name = "mail" },
                                new DirectoryPropertiesSectionItemDto { Name = "wWWHomePage" },
                                new DirectoryPropertiesSectionItemDto { Name = "Url" }
                            }
                    },
                    new DirectoryPropertiesSectionDto
                    {
                        Title = "Configuration.OrganizationSectionTitle", Editable = true,
                        Items = new[]
                            {
                                new DirectoryPropertiesSectionItemDto { Name = "title" },
                                new DirectoryPropertiesSectionItemDto { Name = "department" },
                                new DirectoryPropertiesSectionItemDto { Name = "company" },
                                new DirectoryPropertiesSectionItemDto { Name = "manager" },
                                new DirectoryPropertiesSectionItemDto { Name = "assistant" },
                                new DirectoryPropertiesSectionItemDto { Name = "secretary" }
                            }
                    },
                    new DirectoryPropertiesSectionDto
                    {
                        Title = "Configuration.TelephonesSectionTitle", Editable = true,
                        Items = new[]
                            {
                                new DirectoryPropertiesSectionItemDto { Name = "mobile" },
                                new DirectoryPropertiesSectionItemDto { Name = "otherMobile" },
                                new DirectoryPropertiesSectionItemDto { Name = "homePhone" },
                                new DirectoryPropertiesSectionItemDto { Name = "otherHomePhone" },
                                new DirectoryPropertiesSectionItemDto { Name = "facsimileTelephoneNumber" },
                                new DirectoryPropertiesSectionItemDto { Name = "otherFacsimileTelephoneNumber" },
                                new DirectoryPropertiesSectionItemDto { Name = "pager" },
                                new DirectoryPropertiesSectionItemDto { Name = "otherPager" },
                                new DirectoryPropertiesSectionItemDto { Name = "ipPhone" },
                                new DirectoryPropertiesSectionItemDto { Name = "otherIpPhone" },
                                new DirectoryPropertiesSectionItemDto { Name = "info" }
                            }
                    },
                    new DirectoryPropertiesSectionDto
                    {
                        Title = "Configuration.AddressSectionTitle", Editable = true,
                        Items = new[]
                            {
                                new DirectoryPropertiesSectionItemDto { Name = "streetAddress" },
                                new DirectoryPropertiesSectionItemDto { Name = "postOfficeBox" },
                                new DirectoryPropertiesSectionItemDto { Name = "l" },
                                new DirectoryPropertiesSectionItemDto { Name = "st" },
                                new DirectoryPropertiesSectionItemDto { Name = "postalCode" },
                                new DirectoryPropertiesSectionItemDto { Name = "c" }
                            }
                    },
                    new DirectoryPropertiesSectionDto
                    {
                        Title = "Configuration.OtherSectionTitle", Editable = true,
                        Items = new[]
                            {
                                new DirectoryPropertiesSectionItemDto { Name = "personalTitle" },
                                new DirectoryPropertiesSectionItemDto { Name = "middleName" },
                                new DirectoryPropertiesSectionItemDto { Name = "generationQualifier" },
                                new DirectoryPropertiesSectionItemDto { Name = "seeAlso" }
                            }
                    }
                };

            // Sections for the rename form. It has two editable sections: one holding cn alone,
            // and a related-properties section with givenName, sn, initials and displayName.
            // Neither section is hidden by default, and the form has no additional-properties
            // section.
            var renameFormSections = new DirectoryObjectViewSectionDtoBase[]
                {
                    new DirectoryPropertiesSectionDto
                    {
                        // cn is the only item in this first section. Keeping it apart from the
                        // related name properties means its position in the form stays fixed if
                        // items are added to the second section.
                        Title = "Configuration.RenameSectionTitle", Editable = true,
                        Items = new[]
                            {
                                new DirectoryPropertiesSectionItemDto { Name = "cn" }
                            }
                    },
                    new DirectoryPropertiesSectionDto
                    {
                        Title = "Configuration.RelatedPropertiesSectionTitle", Editable = true,
                        Items = new[]
                            {
                                new DirectoryPropertiesSectionItemDto { Name = "givenName" },
                                new DirectoryPropertiesSectionItemDto { Name = "sn" },
                                new DirectoryPropertiesSectionItemDto
                                {
                                    Name = "initials"
                                },
                                new DirectoryPropertiesSectionItemDto
                                {
                                    Name = "displayName"
                                }
                            }
                    }
                };

            // Wraps each array in a DirectoryObjectViewDto, setting only its Default settings,
            // under the ObjectType string "contact". Where(i => i != null) runs on all four arrays
            // and preserves order. In the three form arrays every entry is built inline with new,
            // so all entries pass. In the view array it removes a null returned by either helper,
            // so a view of seven entries becomes six. NavigationLinksEnabled is true for the
            // object view and the modify form and false for the create and rename forms.
            return new ObjectTypeConfigurationDto
            {
                ObjectType = "contact",
                ObjectView = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        Sections = sections.Where(i => i != null).ToArray(),
                        NavigationLinksEnabled = true
                    }
                },
                CreateForm = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        Sections = createFormSections.Where(i => i != null).ToArray(),
                        NavigationLinksEnabled = false
                    }
                },
                ModifyForm = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        Sections = modifyFormSections.Where(i => i != null).ToArray(),
                        NavigationLinksEnabled = true
                    }
                },
                RenameForm = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        Sections = renameFormSections.Where(i => i != null).ToArray(),
                        NavigationLinksEnabled = false
                        }
                }
            };
        }

        #endregion ForForms
    }
}
