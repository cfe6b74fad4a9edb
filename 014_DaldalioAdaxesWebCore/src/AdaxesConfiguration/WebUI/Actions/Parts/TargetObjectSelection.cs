/*
 * Describes how target directory objects are picked: a selection type, an optional specific
 * object, an optional base container, an allowed-type list, an LDAP filter, and search and column
 * options. The constructor stores everything as given except the type list, which it filters and
 * copies into a read-only collection. Each option's enabled flag is kept apart from its value, and
 * neither is checked against the other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections;
using Daldalio.Adaxes.Web.Core.Directory;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public class TargetObjectSelection
    {
        private readonly ADM_WEBUI_TARGETOBJECTSELECTION_ENUM selectionType;

        private DirectoryObjectReference specificObject;

        private readonly bool multipleSelectionEnabled;

        private readonly bool baseContainerEnabled;

        private DirectoryObjectReference baseContainer;

        private readonly bool allowedObjectTypesEnabled;

        private ReadOnlyCollection<string> allowedObjectTypes;

        private readonly bool ldapFilterEnabled;

        private readonly string ldapFilter;

        private readonly bool autoStartSearchEnabled;

        private readonly ColumnSettingsCustomization columnsCustomization;

        /// <summary>
        /// Parameter order differs from field order, with baseContainerEnabled second and
        /// multipleSelectionEnabled near the end, so positional calls must follow this signature,
        /// not the field list.
        /// </summary>
        public TargetObjectSelection(ADM_WEBUI_TARGETOBJECTSELECTION_ENUM selectionType,
                                     bool baseContainerEnabled,
                                     [CanBeNull]DirectoryObjectReference baseContainer,
                                     [CanBeNull]DirectoryObjectReference specificObject,
                                     bool autoStartSearchEnabled,
                                     bool allowedObjectTypesEnabled,
                                     [CanBeNull]string[] allowedObjectTypes,
                                     bool ldapFilterEnabled,
                                     [CanBeNull]string ldapFilter,
                                     bool multipleSelectionEnabled,
                                     [CanBeNull]ColumnSettingsCustomization columnsCustomization)
        {
            this.autoStartSearchEnabled = autoStartSearchEnabled;
            this.baseContainer = baseContainer;
            this.baseContainerEnabled = baseContainerEnabled;
            this.ldapFilter = ldapFilter;
            this.ldapFilterEnabled = ldapFilterEnabled;
            this.allowedObjectTypesEnabled = allowedObjectTypesEnabled;

            // Builds a fresh list, so the stored collection does not share storage with the
            // caller's array and later changes to that array do not show through.
            List<string> objectTypes = new List<string>();
            if (allowedObjectTypes != null)
            {
                foreach (var allowedObjectType in allowedObjectTypes)
                {
                    // Null and empty entries are dropped while order and duplicates are kept. For
                    // example, {"user", "", null, "user"} becomes ["user", "user"].
                    if (!String.IsNullOrEmpty(allowedObjectType))
                    {
                        objectTypes.Add(allowedObjectType);
                    }
                }
            }

            // A null or all-empty input gives an empty collection, so AllowedObjectTypes is never
            // null, even when allowedObjectTypesEnabled is true.
            this.allowedObjectTypes = new ReadOnlyCollection<string>(objectTypes);
            this.multipleSelectionEnabled = multipleSelectionEnabled;
            this.selectionType = selectionType;
            this.specificObject = specificObject;
            this.columnsCustomization = columnsCustomization;
        }

        public ADM_WEBUI_TARGETOBJECTSELECTION_ENUM SelectionType => selectionType;

        [CanBeNull]
        public DirectoryObjectReference SpecificObject => specificObject;

        public bool MultipleSelectionEnabled => multipleSelectionEnabled;

        public bool BaseContainerEnabled => baseContainerEnabled;

        [CanBeNull]
        public DirectoryObjectReference BaseContainer => baseContainer;

        public bool AllowedObjectTypesEnabled => allowedObjectTypesEnabled;

        public ReadOnlyCollection<string> AllowedObjectTypes => allowedObjectTypes;

        public bool LdapFilterEnabled => ldapFilterEnabled;

        /// <summary>
        /// Stored without trimming or validation; it may be null even when LdapFilterEnabled is
        /// true.
        /// </summary>
        [CanBeNull]
        public string LdapFilter => ldapFilter;

        public bool AutoStartSearchEnabled => autoStartSearchEnabled;

        [CanBeNull]
        public ColumnSettingsCustomization ColumnsCustomization => columnsCustomization;
    }
}
