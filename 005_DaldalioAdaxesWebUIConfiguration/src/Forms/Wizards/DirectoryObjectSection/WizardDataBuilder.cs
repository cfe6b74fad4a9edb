/*
 * Builds the WizardData that drives the directory-object section wizard, deciding which section
 * kinds may be offered for a given control type and object class. BuildForAdd fills defaults and
 * then BuildSections computes AvailableSections from the per-section availability rules.
 * BuildForEdit reuses that add-mode result, adds the edited section's own type and marks every
 * available type as disabled, with that type selected. IsUnique and HasUniqueViolation let callers
 * detect a second instance of a single-instance section, and GetSectionDesignation maps a section
 * type to its display text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.Utils;
using Strings = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection.Resources.Strings;
using WInS = Daldalio.Adaxes.Web.UI.Configuration.Settings.WebInterfaceSectionSettings;
using Mode = Daldalio.Adaxes.WinForms.Common.Wizard.WizardMode;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection
{
    class WizardDataBuilder
    {
        /// <summary>
        /// Case-insensitive comparer for object class names, so 'User' and 'user' match the same
        /// entry.
        /// </summary>
        static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;

        static readonly Type fieldSectionType = typeof(WebInterfaceFieldSectionSettings);
        static readonly Type memberSectionType = typeof(WebInterfaceMemberSectionSettings);
        static readonly Type memberOfSectionType = typeof(WebInterfaceMemberOfSectionSettings);
        static readonly Type additionalPropertiesSectionType = typeof(WebInterfaceAdditionalPropertiesSectionSettings);
        static readonly Type exchangePropertiesSectionType = typeof(WebInterfaceExchangeSectionSettings);
        static readonly Type exchangeEmailCreationSectionType = typeof(WebInterfaceExchangeEmailCreationSectionSettings);
        static readonly Type o365SectionType = typeof(WebInterfaceO365SectionSettings);

        /// <summary>
        /// Display text per section type; each value is a lambda, so the resource string is read
        /// when requested rather than once at type initialization.
        /// </summary>
        static readonly Dictionary<Type, Func<string>> sectionDesignationMap = new Dictionary<Type, Func<string>>()
        {
            { fieldSectionType,     () => Strings.PropertiesSectionText },
            { memberSectionType,   () => Strings.MembersSectionText },
            { memberOfSectionType, () => Strings.MembershipSectionText },
            { additionalPropertiesSectionType, () => Strings.AdditionalPropertiesSectionText },
            { exchangePropertiesSectionType, () => Strings.ExchangePropertiesSectionText },
            { exchangeEmailCreationSectionType, () => Strings.ExchangeEmailAddressCreationSectionText },
            { o365SectionType, () => Strings.O365PropertiesSectionText },
        };

        /// <summary>
        /// Control types in which the membership sections may appear: editing and viewing, not
        /// creation.
        /// </summary>
        static readonly WebInterfaceObjectControlType[] editorOrViewer = new[] { WebInterfaceObjectControlType.Editor, WebInterfaceObjectControlType.Viewer };
        /// <summary>
        /// Control types in which the Office 365 section may appear.
        /// </summary>
        static readonly WebInterfaceObjectControlType[] viewOrCreateOrModify = new[]
            {
                WebInterfaceObjectControlType.Viewer, WebInterfaceObjectControlType.Creator, WebInterfaceObjectControlType.Editor
            };
        /// <summary>
        /// Object classes that qualify for the Exchange properties section, compared
        /// case-insensitively.
        /// </summary>
        static readonly HashSet<string> userContactGroup =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "user", "contact", "group", "inetOrgPerson" };
        static readonly HashSet<string> userOrIOP = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "user", "inetOrgPerson" };
        /// <summary>
        /// Section types of which a layout may hold only one; consulted by IsUnique and
        /// HasUniqueViolation.
        /// </summary>
        static readonly Type[] uniqSections = new[] { memberSectionType, additionalPropertiesSectionType, o365SectionType };

        /// <summary>
        /// Returns data for adding a new section: the field section is preselected, name and
        /// description are blank, and AvailableSections stays null until BuildSections fills it.
        /// existSections is stored as given, so uniqueness can be checked against the sections
        /// already present.
        /// </summary>
        internal static WizardData BuildForAdd(List<Type> existSections, WebInterfaceObjectControlType controlType,
            string currentObjectType, bool hasExchangeOrUnknown)
        {
            var data = new WizardData()
            {
                Mode = Mode.Add,
                ExistSectionsTypes = existSections,
                HiddenByDefaultEnabled = IsHiddenByDefaultEnabled(controlType),
                HiddenByDefaultChecked = false,
                AvailableSections = null,
                DisabledSections = new Type[] { },
                SectionName = "",
                SectionDescription = "",
                SelectedSectionType = fieldSectionType,
                ConfigurationType = "",
                HasExchangeOrUnknown = hasExchangeOrUnknown,
            };
            BuildSections(controlType, currentObjectType, data);
            return data;
        }

        /// <summary>
        /// Starts from add-mode data with the edited section's own type removed from existSections,
        /// so the section is not counted as a duplicate of itself. The current control type or
        /// object class may not normally offer t, so t is unioned into AvailableSections; every
        /// available type is then added to DisabledSections. Example: editing an additional
        /// properties section in a Viewer, where that type is not normally offered, still lists it,
        /// selected and disabled.
        /// </summary>
        internal static WizardData BuildForEdit(WInS section, List<Type> existSections,
            WebInterfaceObjectControlType controlType, string currentObjectType, bool hasExchangeOrUnknown)
        {
            Type t = section.GetType();
            var data = BuildForAdd(existSections.Except(new[] { t }).ToList(), controlType, currentObjectType,
                                   hasExchangeOrUnknown);
            data.Mode = Mode.Edit;
            data.SectionName = section.Title;
            data.SectionDescription = section.Description;
            data.HiddenByDefaultChecked = section.HiddenByDefault;
            data.AvailableSections = data.AvailableSections.Union(new[] { t }).ToArray();
            data.DisabledSections = data.AvailableSections.Union(data.DisabledSections).ToArray();
            data.SelectedSectionType = t;
            return data;
        }

        /// <summary>
        /// True only for the three types in uniqSections.
        /// </summary>
        internal static bool IsUnique(Type sectionType)
        {
            if (uniqSections.Contains(sectionType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reports a violation only when sectionType is a single-instance kind and the same Type
        /// object already appears in sections; reference comparison works because each runtime type
        /// has one Type instance. Example: a list containing the member section type with
        /// sectionType set to that type returns true, while any number of field sections returns
        /// false.
        /// </summary>
        internal static bool HasUniqueViolation(IEnumerable<Type> sections, Type sectionType)
        {
            if (!IsUnique(sectionType)) return false;
            if (sections.Any(t => object.ReferenceEquals(sectionType, t)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A type missing from sectionDesignationMap yields an empty string instead of an
        /// exception.
        /// </summary>
        internal static string GetSectionDesignation(Type sectionType)
        {
            Func<string> designation;
            if (sectionDesignationMap.TryGetValue(sectionType, out designation))
            {
                return designation();
            }
            return string.Empty;
        }

        /// <summary>
        /// The hidden-by-default option is offered for every control type except Viewer.
        /// </summary>
        static bool IsHiddenByDefaultEnabled(WebInterfaceObjectControlType controlType)
        {
            bool result = controlType != WebInterfaceObjectControlType.Viewer;
            return result;
        }

        /// <summary>
        /// The field section is always offered; each other type is added only when its rule passes,
        /// and the set keeps each type at most once before being copied to data.AvailableSections.
        /// </summary>
        static void BuildSections(WebInterfaceObjectControlType controlType, string currentObjectType, WizardData data)
        {
            var sections = new HashSet<Type>();
            sections.Add(fieldSectionType);
            if (IsMembersSectionAvailable(controlType, currentObjectType))
            {
                sections.Add(memberSectionType);
            }
            if (IsMemberOfSectionAvailable(controlType, currentObjectType))
            {
                sections.Add(memberOfSectionType);
            }
            if (IsAdditionalPropertiesSectionAvailable(controlType))
            {
                sections.Add(additionalPropertiesSectionType);
            }
            // Reads HasExchangeOrUnknown from data, which BuildForAdd sets before calling this
            // method.
            if (IsExchangePropertiesSectionAvailable(controlType, currentObjectType, data.HasExchangeOrUnknown))
            {
                sections.Add(exchangePropertiesSectionType);
            }
            if (IsExchangeEmailCreationSectionAvailable())
            {
                sections.Add(exchangeEmailCreationSectionType);
            }
            if (IsO365SectionAvailable(controlType, currentObjectType))
            {
                sections.Add(o365SectionType);
            }
            data.AvailableSections = sections.ToArray();
        }

        /// <summary>
        /// Needs an editor or viewer and an object class that AdsiSchemaHelper reports as able to
        /// have members.
        /// </summary>
        static bool IsMembersSectionAvailable(WebInterfaceObjectControlType controlType, string currentObjectType)
        {
            return editorOrViewer.Contains(controlType) && AdsiSchemaHelper.CanHaveMembers(currentObjectType);
        }

        static bool IsMemberOfSectionAvailable(WebInterfaceObjectControlType controlType, string currentObjectType)
        {
            return editorOrViewer.Contains(controlType) && AdsiSchemaHelper.CanBeGroupMember(currentObjectType);
        }

        /// <summary>
        /// Offered for every control type except Viewer.
        /// </summary>
        static bool IsAdditionalPropertiesSectionAvailable(WebInterfaceObjectControlType controlType)
        {
            if (controlType == WebInterfaceObjectControlType.Viewer)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires all three conditions: the domain flag set, an object class of user, contact,
        /// group or inetOrgPerson, and the Viewer control type; for example, a contact in an Editor
        /// gets false.
        /// </summary>
        static bool IsExchangePropertiesSectionAvailable(WebInterfaceObjectControlType controlType, 
            string currentObjectType, bool exchangeDomainOrUnknown)
        {
            if (!exchangeDomainOrUnknown) return false;
            if (!userContactGroup.Contains(currentObjectType, cmp))
            {
                return false;
            }
            if (controlType == WebInterfaceObjectControlType.Viewer)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Offered only for user or inetOrgPerson objects in a Viewer, Creator or Editor.
        /// </summary>
        static bool IsO365SectionAvailable(WebInterfaceObjectControlType controlType, string currentObjectType)
        {
            if (!userOrIOP.Contains(currentObjectType, cmp))
            {
                return false;
            }
            if (viewOrCreateOrModify.Contains(controlType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false, so the Exchange email creation section is never added to
        /// AvailableSections.
        /// </summary>
        static bool IsExchangeEmailCreationSectionAvailable()
        {
            return false;
        }
    }
}
