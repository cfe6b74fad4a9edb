/*
 * Writes web interface directory object view settings from the web layer's model back into the
 * service-side configuration objects, and indexes object type configurations by type name. A view
 * write first takes a snapshot of the existing sections keyed by Id. It also gathers a pool of
 * existing property items whose parameter kinds are not rebuilt here. It then clears the section
 * collection and rebuilds it in the incoming order, reusing a section with a matching Id or
 * creating one by type, and dispatches each section by type to a specific writer. Column
 * customization is written only where the target object supports it; otherwise a
 * NotSupportedException naming the service host is raised.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Sections;
using Strings = Daldalio.Adaxes.Web.Common.Resources.Strings;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public partial class AdmWebUITypeConfigurationWrapper : AdmWebUIConfigurationWrapper, IAdmWebUITypeConfigurationWrapper
    {
        #region Read

        /// <summary>
        /// Builds a lookup keyed by ObjectType. Entries with a null ObjectType are skipped, and
        /// Dictionary.Add throws ArgumentException if two configurations share the same ObjectType.
        /// </summary>
        private Dictionary<string, IAdmWebUIObjectTypeConfiguration> GetAllObjectTypeConfigurations(
            IAdmWebUIObjectTypeConfigurationsCollection admObjectTypes)
        {
            var result = new Dictionary<string, IAdmWebUIObjectTypeConfiguration>();

            foreach (IAdmWebUIObjectTypeConfiguration admObjectType in admObjectTypes)
            {
                if (admObjectType.ObjectType != null)
                {
                    result.Add(admObjectType.ObjectType, admObjectType);
                }
            }
            return result;
        }
        #endregion

        #region Write

        /// <summary>
        /// Rebuilds admView's sections from newView, taking existing sections and unknown-parameter
        /// property items from oldAdmView. That means sections are carried over from a separate
        /// source object rather than from the collection being rebuilt.
        /// </summary>
        private void WriteDirectoryObjectView(
            IAdmWebUIDirectoryObjectView admView,
            DirectoryObjectView                  newView,
            IAdmWebUIDirectoryObjectView oldAdmView)
        {
            admView.NavigationLinksEnabled = newView.NavigationLinksEnabled;

            // The snapshot of old sections and the item pool are taken before
            // admView.Sections.Clear() below. Existing sections therefore stay reachable even when
            // oldAdmView and admView refer to the same object.
            IAdmWebUIDirectoryObjectViewSectionCollection oldObjectViewAdmSections = oldAdmView.Sections;
            List<IAdmWebUIDirectoryPropertiesSectionItem> allUnknownPropertySectionitems =
                GetAllPropertiesSectionItems(oldObjectViewAdmSections);

            Dictionary<string, IAdmWebUIDirectoryObjectViewSection> allSectionsFromConfig =
                GetAllDirectoryObjectViewSectionsFromConfig(oldObjectViewAdmSections);

            // Clearing happens before the empty check, so an incoming view with no sections leaves
            // admView with an empty section collection rather than its previous one.
            admView.Sections.Clear();

            if (newView.Sections.Count == 0)
            {
                return;
            }

            foreach (DirectoryObjectViewSection objectViewSection in newView.Sections)
            {
                IAdmWebUIDirectoryObjectViewSection admSection;
                // A null Id can never match, so it always leads to a freshly created section. A
                // non-null Id reuses the existing section object with its other stored state and
                // overwrites only the fields the writers set.
                if (objectViewSection.Id != null &&
                    allSectionsFromConfig.TryGetValue(objectViewSection.Id, out admSection))
                {
                    WriteDirectoryObjectViewSection(admSection, objectViewSection, allUnknownPropertySectionitems);
                }
                else
                {
                    try
                    {
                        // Create is given the incoming section's type. An
                        // ArgumentOutOfRangeException from either Create or the following write is
                        // turned into a bare NotSupportedException.
                        admSection = admView.Sections.Create(objectViewSection.SectionType);

                        WriteDirectoryObjectViewSection(
                            admSection, objectViewSection, allUnknownPropertySectionitems);
                    }
                    catch (ArgumentOutOfRangeException ircEx)
                    {
                        throw new NotSupportedException();
                    }
                }
                // Sections are added in the order of newView.Sections, so the incoming order
                // defines the final order, whether a section was reused or newly created.
                admView.Sections.Add(admSection);
            }
        }

        /// <summary>
        /// Rewrites a view in place. The old sections come from admView itself, so the snapshot
        /// dictionary and item pool must be built before WriteDirectoryObjectViewSections clears
        /// that same collection.
        /// </summary>
        private void WriteDirectoryObjectView(
            IAdmWebUIDirectoryObjectView admView,
            DirectoryObjectView view)
        {
            admView.NavigationLinksEnabled = view.NavigationLinksEnabled;

            IAdmWebUIDirectoryObjectViewSectionCollection oldObjectViewAdmSections = admView.Sections;
            Dictionary<string, IAdmWebUIDirectoryObjectViewSection> allSectionsFromConfig =
                GetAllDirectoryObjectViewSectionsFromConfig(oldObjectViewAdmSections);

            List<IAdmWebUIDirectoryPropertiesSectionItem> allUnknownPropertySectionitems =
                GetAllPropertiesSectionItems(oldObjectViewAdmSections);

            WriteDirectoryObjectViewSections(
                oldObjectViewAdmSections, view.Sections, allSectionsFromConfig, allUnknownPropertySectionitems);
        }

        /// <summary>
        /// Clears admSections and refills it from objectViewSections. Each section is either the
        /// existing object whose Id matches in allSections or a new one created by SectionType.
        /// allUnknownPropertySectionItems is shared by every section in the loop, so an item taken
        /// by one properties section is not available to a later one.
        /// </summary>
        private void WriteDirectoryObjectViewSections(
            IAdmWebUIDirectoryObjectViewSectionCollection                                         admSections,
            ReadOnlyCollection<DirectoryObjectViewSection>                                        objectViewSections,
            Dictionary<string, IAdmWebUIDirectoryObjectViewSection>                               allSections,
            List<IAdmWebUIDirectoryPropertiesSectionItem> allUnknownPropertySectionItems)
        {
            admSections.Clear();
            foreach (DirectoryObjectViewSection objectViewSection in objectViewSections)
            {

                IAdmWebUIDirectoryObjectViewSection admSection;

                if (objectViewSection.Id != null &&
                    allSections.TryGetValue(objectViewSection.Id, out admSection))
                {
                    WriteDirectoryObjectViewSection(
                        admSection, objectViewSection, allUnknownPropertySectionItems);
                }
                else
                {
                    try
                    {
                        // A failed Create is mapped to null, so both an
                        // ArgumentOutOfRangeException and a null returned by Create end in the
                        // NotSupportedException below.
                        admSection = admSections.Create(objectViewSection.SectionType);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        admSection = null;
                    }

                    if (admSection == null)
                    {
                        throw new NotSupportedException();
                    }
                    WriteDirectoryObjectViewSection(
                        admSection, objectViewSection, allUnknownPropertySectionItems);
                }
                admSections.Add(admSection);
            }
        }

        #region Properties
        /// <summary>
        /// Collects, across all properties sections, the items whose parameter kind is not
        /// AccountOptions, Bool, DN or PrimarySecondary, and whose Parameters is non-null. For
        /// example, old items "a" with Multiline parameters and "b" with DN parameters put only "a"
        /// into the pool. The list is mutated later by the properties writer, which removes each
        /// item it consumes.
        /// </summary>
        private List<IAdmWebUIDirectoryPropertiesSectionItem> GetAllPropertiesSectionItems(
            IAdmWebUIDirectoryObjectViewSectionCollection admObjectViewSections)
        {
            var result = new List<IAdmWebUIDirectoryPropertiesSectionItem>();
            foreach (IAdmWebUIDirectoryObjectViewSection objectViewSection in admObjectViewSections)
            {
                // The cast below is valid only because the section type was checked first. A
                // section reporting the Properties type must implement the properties section
                // interface.
                if (objectViewSection.SectionType == ADM_WEBUI_SECTION_TYPE_ENUM.AdmWebUISectionType_Properties)
                {
                    IAdmWebUIDirectoryPropertiesSection propertiesSection =
                        (IAdmWebUIDirectoryPropertiesSection) objectViewSection;
                    foreach (IAdmWebUIDirectoryPropertiesSectionItem propSectionItem in propertiesSection.Items)
                    {
                        if (propSectionItem.Parameters != null)
                        {
                            ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM paramsType =
                                propSectionItem.Parameters.ParametersType;

                            if (paramsType != ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmWebUIDirPropsSectionItemParamsType_AccountOptions
                                && paramsType != ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmWebUIDirPropsSectionItemParamsType_Bool
                                && paramsType != ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmWebUIDirPropsSectionItemParamsType_DN
                                && paramsType != ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmWebUIDirPropsSectionItemParamsType_PrimarySecondary)
                            {
                                result.Add(propSectionItem);
                            }
                        }
                    }
                }
            }
            return result;
        }
        #endregion

        #region Sections
        /// <summary>
        /// Maps each existing section by Id for reuse. Dictionary.Add throws if two sections share
        /// an Id or if an Id is null, so the existing collection is expected to hold unique
        /// non-null Ids.
        /// </summary>
        private Dictionary<string, IAdmWebUIDirectoryObjectViewSection> GetAllDirectoryObjectViewSectionsFromConfig(
            IAdmWebUIDirectoryObjectViewSectionCollection admObjectViewSections)
        {
            var result = new Dictionary<string, IAdmWebUIDirectoryObjectViewSection>();
            foreach (IAdmWebUIDirectoryObjectViewSection objectViewSection in admObjectViewSections)
            {
                result.Add(objectViewSection.Id, objectViewSection);
            }
            return result;
        }

        /// <summary>
        /// Copies the fields common to every section, then dispatches on the incoming section's
        /// type. When a section was reused by Id, its runtime type must match the incoming
        /// SectionType, or the casts throw InvalidCastException. A type not listed in the switch
        /// gets only the common fields.
        /// </summary>
        private void WriteDirectoryObjectViewSection(
            IAdmWebUIDirectoryObjectViewSection admSection,
            DirectoryObjectViewSection          section,
            List<IAdmWebUIDirectoryPropertiesSectionItem> allUnknownPropertySectionItems)
        {
            admSection.HiddenByDefault = section.HiddenByDefault;
            admSection.Title = section.Title;
            admSection.Description = section.Description;

            switch (section.SectionType)
            {
                case ADM_WEBUI_SECTION_TYPE_ENUM.AdmWebUISectionType_Properties:
                    WriteDirectoryObjectViewSection(
                        (IAdmWebUIDirectoryPropertiesSection) admSection,
                        (DirectoryPropertiesSection)          section,
                        allUnknownPropertySectionItems);
                    break;
                case ADM_WEBUI_SECTION_TYPE_ENUM.AdmWebUISectionType_Children:
                    WriteDirectoryObjectViewSection(
                        (IAdmWebUIChildObjectsSection) admSection,
                        (ChildObjectsSection)          section);
                    break;
                case ADM_WEBUI_SECTION_TYPE_ENUM.AdmWebUISectionType_MemberOf:
                    WriteDirectoryObjectViewSection(
                        (IAdmWebUIMemberOfSection) admSection,
                        (MemberOfSection)          section);
                    break;
                case ADM_WEBUI_SECTION_TYPE_ENUM.AdmWebUISectionType_Members:
                    WriteDirectoryObjectViewSection(
                        (IAdmWebUIMembersSection) admSection,
                        (MembersSection)          section);
                    break;
                case ADM_WEBUI_SECTION_TYPE_ENUM.AdmWebUISectionType_ExchangeProperties:
                    WriteDirectoryObjectViewSection(
                        (IAdmWebUIExchangePropertiesSection) admSection,
                        (ExchangePropertiesSection)          section);
                    break;
                case ADM_WEBUI_SECTION_TYPE_ENUM.AdmWebUISectionType_O365Properties:
                    WriteDirectoryObjectViewSection(
                        (IAdmWebUIO365PropertiesSection) admSection,
                        (O365PropertiesSection)          section);
                    break;
            }
        }

        /// <summary>
        /// Replaces all items of a properties section. Every incoming item gets a newly created
        /// target item; an existing item with the same name contributes only its parameters, and
        /// only when the incoming parameters are of the unknown kind.
        /// </summary>
        private void WriteDirectoryObjectViewSection(
            IAdmWebUIDirectoryPropertiesSection admSection,
            DirectoryPropertiesSection          section,
            List<IAdmWebUIDirectoryPropertiesSectionItem> allUnknownPropertySectionItems)
        {
            admSection.IsEditable = section.IsEditable;
            admSection.Items.Clear();
            foreach (DirectoryPropertiesSectionItem property in section.Items)
            {
                IAdmWebUIDirectoryPropertiesSectionItem prop = admSection.Items.Create();
                // Find returns the first pooled item with an equal Name, or null. With two
                // incoming items of the same name, the second match finds the next pooled item of
                // that name, if any.
                IAdmWebUIDirectoryPropertiesSectionItem propFromConfig = allUnknownPropertySectionItems
                .Find(x => x.Name == property.Name);
                // Removing the match keeps a pooled item from being handed out twice within one
                // view write. When nothing matched, propFromConfig is null, and since the pool
                // holds no nulls, Remove just returns false.
                allUnknownPropertySectionItems.Remove(propFromConfig);

                prop.Name = property.Name;

                if (property.Parameters != null)
                {
                    // Reuse of stored parameters needs all three conditions: a pooled match,
                    // non-null stored parameters and an incoming kind of Unknown. An Unknown item
                    // without a pooled match goes to the branch below.
                    if (propFromConfig != null && propFromConfig.Parameters != null &&
                    property.Parameters.ParametersType == ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmWebUIDirPropsSectionItemParamsType_Unknown)
                    {
                        prop.Parameters = propFromConfig.Parameters;
                    }
                    else
                    {
                        try
                        {
                            // CreateParameters builds an empty parameters object of the incoming
                            // kind, which the switch-based writer then fills. An
                            // ArgumentOutOfRangeException from either call becomes a
                            // NotSupportedException carrying the service host name, with the
                            // original exception kept as the inner one.
                            prop.Parameters = prop.CreateParameters(property.Parameters.ParametersType);
                            WriteDirectoryPropertiesSectionParameters(prop.Parameters, property.Parameters);
                        }
                        catch (ArgumentOutOfRangeException x)
                        {
                            throw new NotSupportedException(
                            string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName), x);
                        }
                    }
                }
                else
                {
                    // An incoming item with no parameters clears them on the target item instead
                    // of leaving whatever the new item was created with.
                    prop.Parameters = null;
                }
                admSection.Items.Add(prop);
            }
        }
        #endregion

        /// <summary>
        /// Fills admParameters by casting both sides to the kind reported by
        /// parameters.ParametersType. The target must have been created for that same kind,
        /// otherwise a cast throws. Any kind not listed, including Unknown, ends in
        /// NotSupportedException.
        /// </summary>
        private void WriteDirectoryPropertiesSectionParameters(
            IAdmWebUIDirectoryPropertiesSectionItemParams admParameters,
            DirectoryPropertiesSectionItemParams          parameters)
        {
            ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM type = parameters.ParametersType;
            switch (type)
            {
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmWebUIDirPropsSectionItemParamsType_AccountOptions:
                    var accountParams = (IAdmWebUIDirectoryPropertiesSectionItemAccountOptionsParams) admParameters;
                    var resource = (DirectoryPropertiesSectionItemAccountOptionsParams) parameters;
                    accountParams.AccountOptions = resource.AccountOptions;
                    break;
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmWebUIDirPropsSectionItemParamsType_Bool:
                    var boolParams = (IAdmWebUIDirectoryPropertiesSectionItemBoolParams) admParameters;
                    var pba = (DirectoryPropertiesSectionItemBoolParams) parameters;
                    boolParams.EditorMode = pba.EditorMode;
                    boolParams.CustomTextForTrue = pba.CustomTextForTrue;
                    boolParams.CustomTextForFalse = pba.CustomTextForFalse;
                    break;
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmWebUIDirPropsSectionItemParamsType_DN:
                    var dnParams = (IAdmWebUIDirectoryPropertiesSectionItemDNParams)admParameters;
                    var dnpba = (DirectoryPropertiesSectionItemDNParams) parameters;
                    // The DN kind is delegated to the overload that takes the DN-specific
                    // interfaces, which also handles column customization.
                    WriteDirectoryPropertiesSectionParameters(dnParams, dnpba);
                    break;
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmWebUIDirPropsSectionItemParamsType_GroupManagedBy:
                    var dnParametersGroupManagedBy =
                        (IAdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams) admParameters;
                    var pbaGroupManagedParameters = (DirectoryPropertiesSectionItemGroupManagedByParams) parameters;

                    // GroupManagedBy parameters are passed to the DN overload, which the call
                    // resolves to because the GroupManagedBy interface converts to the DN one. All
                    // DN fields are therefore written first, and only
                    // HideManagerCanUpdateMembership is added here.
                    WriteDirectoryPropertiesSectionParameters(
                        dnParametersGroupManagedBy, pbaGroupManagedParameters);
                    dnParametersGroupManagedBy.HideManagerCanUpdateMembership =
                        pbaGroupManagedParameters.HideManagerCanUpdateMembership;
                    break;
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmWebUIDirPropsSectionItemParamsType_PrimarySecondary:
                    var primarySecondaryParameters =
                        (IAdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams) admParameters;
                    var pbaPrimarySecondaryParameters = (DirectoryPropertiesSectionItemPrimarySecondaryParams)parameters;
                    primarySecondaryParameters.DisplaySecondaryPropertyEnabled =
                        pbaPrimarySecondaryParameters.DisplaySecondaryPropertyEnabled;
                    break;
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmWebUIDirPropsSectionItemParamsType_Multiline:
                    var multilineParams = (IAdmWebUIDirectoryPropertiesSectionItemMultilineParams)admParameters;
                    var pmba = (DirectoryPropertiesSectionItemMultilineParams)parameters;
                    multilineParams.UseMultilineEditor = pmba.UseMultilineEditor;
                    break;
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmWebUIDirPropsSectionItemParamsType_UnicodePwd:
                    var pwdParams = (IAdmWebUIDirectoryPropertiesSectionItemUnicodePwdParams) admParameters;
                    var pwdba = (DirectoryPropertiesSectionItemUnicodePwdParams) parameters;
                    pwdParams.IsGenerateLinkVisible = pwdba.IsGenerateLinkVisible;
                    pwdParams.IsSpelloutLinkVisible = pwdba.IsSpelloutLinkVisible;
                    pwdParams.IsViewPasswordPolicyLinkVisible = pwdba.IsViewPasswordPolicyLinkVisible;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Copies every DN picker setting, converting BaseContainer to an object reference through
        /// the context's converter. ObjectTypes is copied into a new array, so later edits to the
        /// source collection do not reach the target.
        /// </summary>
        private void WriteDirectoryPropertiesSectionParameters(
            IAdmWebUIDirectoryPropertiesSectionItemDNParams admParam,
            DirectoryPropertiesSectionItemDNParams parameters)
        {
            admParam.SelectUnderBaseContainerEnabled = parameters.SelectUnderBaseContainerEnabled;
            admParam.BaseContainer = (IAdmObjectReference)this.Context.AdsiConvert.ToAdmObjectReference(parameters.BaseContainer);
            admParam.SelectSpecifiedObjectTypesEnabled = parameters.SelectSpecifiedObjectTypesEnabled;
            admParam.SelectEnabledUsersEnabled = parameters.SelectEnabledUsersEnabled;
            admParam.SelectDisabledUsersEnabled = parameters.SelectDisabledUsersEnabled;
            admParam.SelectSecurityGroupsEnabled = parameters.SelectSecurityGroupsEnabled;
            admParam.SelectDistributionGroupsEnabled = parameters.SelectDistributionGroupsEnabled;
            admParam.SelectContactsEnabled = parameters.SelectContactsEnabled;
            admParam.SelectComputersEnabled = parameters.SelectComputersEnabled;
            admParam.ObjectTypes = parameters.ObjectTypes.ToArray();
            admParam.LdapFilterEnabled = parameters.LdapFilterEnabled;
            admParam.LdapFilter = parameters.LdapFilter;
            admParam.AutoStartSearchEnabled = parameters.AutoStartSearchEnabled;

            if (parameters.ColumnsCustomization != null)
            {
                // Column customization needs the extended interface. The cast alone is not treated
                // as proof of support: the ping call must also succeed, and any exception from it
                // marks the interface as unavailable.
                var admParamDnColumns = admParam as IAdmWebUIDirectoryPropertiesSectionItemDNParams2;
                // Check if interface IAdmWebUIDirectoryPropertiesSectionItemDNParams2 is supported
                if (admParamDnColumns != null)
                {
                    try
                    {
                        admParamDnColumns.PingIAdmWebUIDirectoryPropertiesSectionItemDNParams2();
                    }
                    catch (Exception)
                    {
                        admParamDnColumns = null;
                    }
                }
                
                // Without support, an OverrideDefaults request cannot be honored and raises
                // NotSupportedException naming the host. A customization with OverrideDefaults
                // false is dropped silently, since the defaults stay in effect either way.
                if (admParamDnColumns == null)
                {
                    if (parameters.ColumnsCustomization.OverrideDefaults)
                    {
                        throw new NotSupportedException(
                            string.Format(
                                CultureInfo.CurrentCulture,
                                Strings.AdaxesServiceNotSupportFeatureTemplate,
                                this.Context.Service.DnsHostName));                        
                    }
                    return;
                }

                admParamDnColumns.ColumnsCustomization = CreateAdmColumnCustomization(parameters.ColumnsCustomization);
            }
        }

        private void WriteDirectoryObjectViewSection(
            IAdmWebUIMemberOfSection admSection,
            MemberOfSection section)
        {
            // The settings object is read from the section, edited in place and then assigned back
            // through the setter, so the section's own setter stores the result.
            IAdmWebUIManageMemberOfSettings admParams = admSection.ManageMemberOfSettings;
            this.WriteManageMemberOfSettings(admParams, section.ManageMemberOfSettings);
            admSection.ManageMemberOfSettings = admParams;
        }

        /// <summary>
        /// Writes the add/remove flags, then edits the nested checkbox and filter objects by the
        /// same read-edit-assign pattern. If column customization is present, the settings are cast
        /// directly to the extended interface, and the cast throws InvalidCastException when it is
        /// not implemented.
        /// </summary>
        private void WriteManageMemberOfSettings(
            IAdmWebUIManageMemberOfSettings admSettings,
            ManageMemberOfSettings         settings)
        {
            admSettings.IsAddGroupEnabled = settings.IsAddGroupEnabled;
            admSettings.AddGroupAutoStartSearchEnabled = settings.AddGroupAutoStartSearchEnabled;
            admSettings.IsRemoveGroupEnabled = settings.IsRemoveGroupEnabled;

            // The nested options object is fetched, filled and reassigned, so the new values are
            // stored through the setter of IndirectMembershipOptions.
            IAdmWebUIDisplayCheckboxOptions admDcot = admSettings.IndirectMembershipOptions;
            WriteDisplayCheckboxOptions(admDcot, settings.IndirectMembershipOptions);
            admSettings.IndirectMembershipOptions = admDcot;

            // When the incoming FilterSettings is null, WriteGroupFilterParameters changes
            // nothing, so reassigning admFps stores the existing filter values unchanged.
            IAdmWebUIGroupFilterSettings admFps = admSettings.FilterSettings;
            WriteGroupFilterParameters(admFps, settings.FilterSettings);
            admSettings.FilterSettings = admFps;

            if (settings.ColumnsCustomization != null)
            {
                ((IAdmWebUIManageMemberOfSettings2) admSettings).ColumnsCustomization = CreateAdmColumnCustomization(settings.ColumnsCustomization);
            }
        }

        /// <summary>
        /// Wraps the customization flag and the converted column settings in a new object. A null
        /// CustomizedValue yields null column settings while still carrying OverrideDefaults, so a
        /// request with no custom value still records whether the defaults are overridden.
        /// </summary>
        private IAdmWebUIColumnSettingsCustomization CreateAdmColumnCustomization(
            ColumnSettingsCustomization settings)
        {
            IAdmColumnSettings columnSettings = null;
            if (settings.CustomizedValue != null)
            {
                columnSettings = this.Context.AdsiConvert.ToAdmColumnSettings(settings.CustomizedValue);
            }

            return new AdmWebUIColumnSettingsCustomization(
                settings.OverrideDefaults, columnSettings);
        }

        /// <summary>
        /// Copies the three checkbox option fields one to one. The caller assigns the edited object
        /// back.
        /// </summary>
        private static void WriteDisplayCheckboxOptions(
            IAdmWebUIDisplayCheckboxOptions admParameters,
            DisplayCheckboxOptions parameters)
        {
            admParameters.DefaultValue = parameters.DefaultValue;
            admParameters.IsHidden = parameters.IsHidden;
            admParameters.IsReadOnly = parameters.IsReadOnly;
        }

        private static void WriteGroupFilterParameters(
            IAdmWebUIGroupFilterSettings admParameters,
            GroupFilterSettings parameters)
        {
            if (parameters == null)
            {
                // We can't know if we should replace the default settings with null values
                // or we should just skip filters settings.
                return;
            }

            admParameters.GroupTypeFilterEnabled = parameters.GroupTypeFilterEnabled;
            admParameters.SearchForLocalGroupsEnabled = parameters.SearchForLocalGroupsEnabled;
            admParameters.SearchForGlobalGroupsEnabled = parameters.SearchForGlobalGroupsEnabled;
            admParameters.SearchForUniversalGroupsEnabled = parameters.SearchForUniversalGroupsEnabled;
            admParameters.SearchForSecurityGroupsEnabled = parameters.SearchForSecurityGroupsEnabled;
            admParameters.SearchForDistributionGroupsEnabled = parameters.SearchForDistributionGroupsEnabled;
            admParameters.LdapFilterEnabled = parameters.LdapFilterEnabled;
            admParameters.LdapFilter = parameters.LdapFilter;
        }

        /// <summary>
        /// Same read-edit-assign pattern as the member-of section, applied to the group members
        /// settings.
        /// </summary>
        private void WriteDirectoryObjectViewSection(
            IAdmWebUIMembersSection admSection,
            MembersSection section)
        {
            IAdmWebUIManageGroupMembersSettings admParams = admSection.ManageMembersSettings;
            WriteManageGroupMembersSettings(admParams, section.ManageMembersSettings);
            admSection.ManageMembersSettings = admParams;
        }

        /// <summary>
        /// Writes the child object filter by the read-edit-assign pattern, then column
        /// customization if any.
        /// </summary>
        private void WriteDirectoryObjectViewSection(
            IAdmWebUIChildObjectsSection admSection,
            ChildObjectsSection section)
        {
            IAdmWebUIChildObjectsFilterSettings admParams = admSection.FilterSettings;
            WriteChildObjectsFilterParameters(admParams, section.FilterSettings);
            admSection.FilterSettings = admParams;

            if (section.ColumnsCustomization != null)
            {
                // Unlike the DN parameters, no ping is made here, and the exception is raised
                // whenever a customization is present, regardless of OverrideDefaults.
                var admSectionWithColumns = admSection as IAdmWebUIChildObjectsSection2;
                if (admSectionWithColumns == null)
                {
                    throw new NotSupportedException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.AdaxesServiceNotSupportFeatureTemplate,
                            this.Context.Service.DnsHostName));
                }
                
                admSectionWithColumns.ColumnsCustomization = CreateAdmColumnCustomization(section.ColumnsCustomization);
            }
        }
        #endregion
    }
}
