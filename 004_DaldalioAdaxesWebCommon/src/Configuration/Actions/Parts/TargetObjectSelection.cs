/*
 * Describes how a target directory object is chosen: selection type, an optional specific object,
 * a base container, allowed object types, an LDAP filter, and flags for multiple selection,
 * automatic search start and column customization. The constructor stores every value and
 * normalizes only the object type list, which it turns into a read-only copy. The properties then
 * return what was stored without further logic. Each feature with an enable flag keeps its value
 * regardless of that flag, so readers decide from the flag whether to use it.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts {
    public class TargetObjectSelection {

        private readonly ADM_WEBUI_TARGETOBJECTSELECTION_ENUM selectionType;
        public ADM_WEBUI_TARGETOBJECTSELECTION_ENUM SelectionType {
            get {
                return this.selectionType;
            }
        }

        
        public TargetObjectSelection(
            ADM_WEBUI_TARGETOBJECTSELECTION_ENUM selectionType,
            bool baseContainerEnabled,
            DirectoryObjectReference baseContainer,
            DirectoryObjectReference specificObject,
            bool autoStartSearchEnabled,
            bool allowedObjectTypesEnabled, 
            string[] allowedObjectTypes,
            bool ldapFilterEnabled,
            string ldapFilter,
            bool multipleSelectionEnabled,
            ColumnSettingsCustomization columnsCustomization) {

            this.autoStartSearchEnabled = autoStartSearchEnabled;
            this.baseContainer = baseContainer;
            this.baseContainerEnabled = baseContainerEnabled;
            // The LDAP filter is stored as given, with no parsing or null check, and is kept even
            // when ldapFilterEnabled is false.
            this.ldapFilter = ldapFilter;
            this.ldapFilterEnabled = ldapFilterEnabled;
            this.allowedObjectTypesEnabled = allowedObjectTypesEnabled;

            // The caller's array is copied into a new list, so later edits to that array don't
            // reach this object. A null array yields an empty list rather than null, and null or
            // empty entries are dropped. For example, {"user", "", null, "group"} becomes ["user",
            // "group"]; duplicates are kept.
            List<string> processedAllowedObjectTypes = new List<string>();
            if (allowedObjectTypes != null) {
                foreach (string objectType in allowedObjectTypes) {
                    if (!string.IsNullOrEmpty(objectType)) {
                        processedAllowedObjectTypes.Add(objectType);
                    }
                }
            }

            // Wrapping the list in ReadOnlyCollection means AllowedObjectTypes is non-null on
            // every instance and can't be modified through the property.
            this.allowedObjectTypes = new ReadOnlyCollection<string>(processedAllowedObjectTypes);
            this.multipleSelectionEnabled = multipleSelectionEnabled;
            this.selectionType = selectionType;
            this.specificObject = specificObject;
            this.columnsCustomization = columnsCustomization;
        }

        /// <summary>
        /// Like baseContainer, this field is assigned only in the constructor and is not exposed
        /// for writing.
        /// </summary>
        private DirectoryObjectReference specificObject;
        public DirectoryObjectReference SpecificObject {
            get {
                return this.specificObject;
            }
        }

        private readonly bool multipleSelectionEnabled;
        public bool MultipleSelectionEnabled {
            get {
                return this.multipleSelectionEnabled;
            }
        }
        
        private readonly bool baseContainerEnabled;
        public bool BaseContainerEnabled {
            get {
                return this.baseContainerEnabled;
            }
        }

        private DirectoryObjectReference baseContainer;
        public DirectoryObjectReference BaseContainer {
            get {
                return this.baseContainer;
            }
        }
        
        private readonly bool allowedObjectTypesEnabled;
        public bool AllowedObjectTypesEnabled {
            get {
                return this.allowedObjectTypesEnabled;
            }
        }

        private ReadOnlyCollection<string> allowedObjectTypes;
        public ReadOnlyCollection<string> AllowedObjectTypes {
            get {
                return this.allowedObjectTypes;
            }
        }

        private readonly bool ldapFilterEnabled;
        public bool LdapFilterEnabled {
            get {
                return this.ldapFilterEnabled;
            }
        }

        private readonly string ldapFilter;
        public string LdapFilter {
            get {
                return this.ldapFilter;
            }
        }
        
        private readonly bool autoStartSearchEnabled;
        public bool AutoStartSearchEnabled {
            get {
                return this.autoStartSearchEnabled;
            }
        }
        
        private readonly ColumnSettingsCustomization columnsCustomization;
        public ColumnSettingsCustomization ColumnsCustomization {
            get {
                return this.columnsCustomization;
            }
        }
    }
}
