/*
 * Builds the built-in web interface configuration for one resource mailbox object type, covering
 * its object view, modify form, rename form and create form. The section arrays for the view,
 * modify and rename forms are defined inline, the Exchange section comes from
 * CreateExchangePropertiesSection, and the create form comes from
 * CreateCreateFormForResourceMailbox. All of them are put into a single
 * ObjectTypeConfigurationDto. The objectType string decides both the type that the result is
 * tagged with and which Exchange recipient type the view's Exchange section targets.
 */
namespace Daldalio.Adaxes.Backend;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

using System;

internal abstract partial class BuiltinWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreatorBase
{
    /// <summary>
    /// Each call allocates fresh section arrays and DTOs, so callers never share mutable
    /// configuration between results. Derived creators can override this method to change the
    /// resource mailbox layout. objectType must not be null, because the instance Equals call below
    /// would throw a NullReferenceException before any configuration is built.
    /// </summary>
    protected virtual ObjectTypeConfigurationDto CreateFormsAndViewsForResourceMailbox(string objectType)
    {
        // The view form holds six sections in this order: General, Location, Organization,
        // Exchange, Member Of and Other. For the Exchange entry, an objectType of
        // "adm-RoomMailbox" in any casing, such as "ADM-ROOMMAILBOX", selects RoomMailbox. Any
        // other string falls to EquipmentMailbox, including unrelated types. The second argument
        // to CreateExchangePropertiesSection is passed as null.
        var viewFormSections = new DirectoryObjectViewSectionDtoBase[]
        {
            new DirectoryPropertiesSectionDto()
            {
                // Every properties section in this file sets Description to null, HiddenByDefault
                // to false and Editable to true, so it is shown expanded with no description text.
                Title = "Configuration.GeneralSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new()
                    {
                        // Only telephoneNumber and wWWHomePage carry Parameters here, both with
                        // DisplaySecondaryProperty set. The phone item also takes its link prefix
                        // from the shared PhoneLinkPrefixDefault. The modify form lists
                        // otherTelephone and Url as separate items and gives no item any
                        // Parameters.
                        Name = "displayName"
                    },
                    new()
                    {
                        Name = "description"
                    },
                    new()
                    {
                        Name = "telephoneNumber",
                        Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto
                        {
                            DisplaySecondaryProperty = true,
                            LinkPrefix = PhoneLinkPrefixDefault
                        }
                    },
                    new()
                    {
                        Name = "mail"
                    },
                    new()
                    {
                        Name = "wWWHomePage",
                        Parameters = new DirectoryPropertiesSectionItemPrimarySecondaryParamsDto
                        {
                            DisplaySecondaryProperty = true
                        }
                    },
                ]
            },
            new DirectoryPropertiesSectionDto()
            {
                Title = "Configuration.LocationSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new()
                    {
                        // The view form shows the single "wkfield-address" item. The modify form's
                        // Location section instead lists streetAddress, l, st, postalCode and c
                        // one by one, so changing the address layout means editing both arrays.
                        Name = "wkfield-address"
                    },
                    new()
                    {
                        Name = "physicalDeliveryOfficeName"
                    },
                    new()
                    {
                        Name = "info"
                    },
                ]
            },
            new DirectoryPropertiesSectionDto()
            {
                Title = "Configuration.OrganizationSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new()
                    {
                        // The Organization items are the same in the view and modify forms. Keep
                        // the two lists in step when adding a field.
                        Name = "department"
                    },
                    new()
                    {
                        Name = "company"
                    },
                    new()
                    {
                        Name = "division"
                    },
                ]
            },
            CreateExchangePropertiesSection(
                objectType.Equals("adm-RoomMailbox", StringComparison.OrdinalIgnoreCase)
                    ? [ExchangePropertiesRecipientType.RoomMailbox]
                    : [ExchangePropertiesRecipientType.EquipmentMailbox],
                null),
            new MemberOfSectionDto()
            {
                Title = "Configuration.MemberOfSectionTitle",
                Description = null,
                HiddenByDefault = false,
                ManageMemberOfSettings = new()
                {
                    AddGroupEnabled = true,
                    RemoveGroupEnabled = true,
                    IndirectMembershipOptions = new()
                    {
                        Visible = true,
                        PreviewAndSelect = true
                    },
                    Criteria = new(),
                    ColumnsSettings = new(),
                    AddGroupColumnsSettings = new(),
                    MultipleSelectionEnabled = true
                }
            },
            new DirectoryPropertiesSectionDto()
            {
                Title = "Configuration.OtherSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new()
                    {
                        // The view's Other section includes whenCreated, which the modify form's
                        // Other section omits. The Member Of section above enables adding and
                        // removing groups, multiple selection, and visible, previewable indirect
                        // membership. Its criteria and column settings are left as
                        // default-constructed objects.
                        Name = "userPrincipalName"
                    },
                    new()
                    {
                        Name = "sAMAccountName"
                    },
                    new()
                    {
                        Name = "seeAlso"
                    },
                    new()
                    {
                        Name = "whenCreated"
                    },
                    new()
                    {
                        Name = "adm-ProtectedFromDeletion"
                    },
                ]
            },
        };
        // The modify form has four properties sections: General, Location, Organization and Other.
        // It has no Exchange or Member Of section, so those properties are not editable through
        // this form's layout.
        var modifyFormSections = new DirectoryObjectViewSectionDtoBase[]
        {
            new DirectoryPropertiesSectionDto()
            {
                // In the modify form, General lists seven items: displayName, description,
                // telephoneNumber, otherTelephone, mail, wWWHomePage and Url.
                Title = "Configuration.GeneralSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new()
                    {
                        // None of the modify form items set Parameters, so they are rendered with
                        // whatever default the item type provides.
                        Name = "displayName"
                    },
                    new()
                    {
                        Name = "description"
                    },
                    new()
                    {
                        Name = "telephoneNumber"
                    },
                    new()
                    {
                        Name = "otherTelephone"
                    },
                    new()
                    {
                        Name = "mail"
                    },
                    new()
                    {
                        Name = "wWWHomePage"
                    },
                    new()
                    {
                        Name = "Url"
                    },
                ]
            },
            new DirectoryPropertiesSectionDto()
            {
                Title = "Configuration.LocationSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new()
                    {
                        // The seven Location items are streetAddress, l, st, postalCode, c,
                        // physicalDeliveryOfficeName and info. The view form's Location section
                        // has three.
                        Name = "streetAddress"
                    },
                    new()
                    {
                        Name = "l"
                    },
                    new()
                    {
                        Name = "st"
                    },
                    new()
                    {
                        Name = "postalCode"
                    },
                    new()
                    {
                        Name = "c"
                    },
                    new()
                    {
                        Name = "physicalDeliveryOfficeName"
                    },
                    new()
                    {
                        Name = "info"
                    },
                ]
            },
            new DirectoryPropertiesSectionDto()
            {
                Title = "Configuration.OrganizationSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new()
                    {
                        // Matches the view form's Organization section item for item.
                        Name = "department"
                    },
                    new()
                    {
                        Name = "company"
                    },
                    new()
                    {
                        Name = "division"
                    },
                ]
            },
            new DirectoryPropertiesSectionDto()
            {
                Title = "Configuration.OtherSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new()
                    {
                        // Matches the view's Other section except for whenCreated. Here the
                        // section has four items ending with adm-ProtectedFromDeletion.
                        Name = "userPrincipalName"
                    },
                    new()
                    {
                        Name = "sAMAccountName"
                    },
                    new()
                    {
                        Name = "seeAlso"
                    },
                    new()
                    {
                        Name = "adm-ProtectedFromDeletion"
                    },
                ]
            },
        };
        // The rename form has two sections. The first holds only cn, and the second groups the
        // related naming properties that can be edited alongside it.
        var renameFormSections = new DirectoryObjectViewSectionDtoBase[]
        {
            new DirectoryPropertiesSectionDto()
            {
                // The Rename section title differs from the other forms' General title. It
                // contains exactly one item.
                Title = "Configuration.RenameSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new()
                    {
                        // cn is the only property in the first rename section. It is kept apart
                        // from the related properties that follow.
                        Name = "cn"
                    },
                ]
            },
            new DirectoryPropertiesSectionDto()
            {
                Title = "Configuration.RelatedPropertiesSectionTitle",
                Description = null,
                HiddenByDefault = false,
                Editable = true,
                Items =
                [
                    new()
                    {
                        // The four related properties are displayName, userPrincipalName,
                        // sAMAccountName and mailNickname. mailNickname appears in no other form
                        // in this file.
                        Name = "displayName"
                    },
                    new()
                    {
                        Name = "userPrincipalName"
                    },
                    new()
                    {
                        Name = "sAMAccountName"
                    },
                    new()
                    {
                        Name = "mailNickname"
                    },
                ]
            },
        };

        // ObjectView and ModifyForm set NavigationLinksEnabled to true, while RenameForm sets it
        // to false. Each form is placed under its Default entry. CreateForm is delegated to
        // CreateCreateFormForResourceMailbox and does not depend on objectType here, so room and
        // equipment mailboxes receive the same create form from this method.
        return new()
        {
            ObjectType = objectType,
            ObjectView = new()
            {
                Default = new()
                {
                    NavigationLinksEnabled = true,
                    Sections = viewFormSections
                }
            },
            CreateForm = CreateCreateFormForResourceMailbox(),
            ModifyForm = new()
            {
                Default = new()
                {
                    NavigationLinksEnabled = true,
                    Sections = modifyFormSections
                }
            },
            RenameForm = new()
            {
                Default = new()
                {
                    NavigationLinksEnabled = false,
                    Sections = renameFormSections
                }
            },
        };
    }
}
