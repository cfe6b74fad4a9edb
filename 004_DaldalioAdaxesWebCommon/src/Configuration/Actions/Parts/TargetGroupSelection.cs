/*
 * Describes how a target group is chosen: a selection type, an optional specific group, a base
 * container with its on/off flag, a filter, and options for multiple selection, automatic search
 * start and column customization. All values are passed once to the constructor and exposed
 * through read-only properties, and nothing is computed or changed afterwards.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using System;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Configuration.Base;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts {
    public class TargetGroupSelection {

        public TargetGroupSelection(
            ADM_WEBUI_TARGETGROUPSELECTION_ENUM selectionType,
            DirectoryObjectReference specificGroup,
            bool multipleSelectionEnabled,
            bool baseContainerEnabled,
            DirectoryObjectReference baseContainer,
            GroupFilterSettings filterSettings,
            bool autoStartSearchEnabled,
            ColumnSettingsCustomization columnsCustomization) {

            // Only the filter settings are checked for null, so FilterSettings is non-null on
            // every instance. The group references and the column customization may be null, and
            // readers must allow for that.
            if (filterSettings == null) {
                throw new ArgumentNullException("filterSettings");
            }

            // Values are stored exactly as given. For example, baseContainer is kept even when
            // baseContainerEnabled is false, so consumers have to test the flag before using the
            // container.
            this.selectionType = selectionType;
            this.specificGroup = specificGroup;
            this.multipleSelectionEnabled = multipleSelectionEnabled;
            this.baseContainerEnabled = baseContainerEnabled;
            this.baseContainer = baseContainer;
            this.filterSettings = filterSettings;
            this.autoStartSearchEnabled = autoStartSearchEnabled;
            this.columnsCustomization = columnsCustomization;
        }

        private readonly ADM_WEBUI_TARGETGROUPSELECTION_ENUM selectionType;
        public ADM_WEBUI_TARGETGROUPSELECTION_ENUM SelectionType {
            get {
                return this.selectionType;
            }
        }


        /// <summary>
        /// This field is not readonly, but only the constructor assigns it and there is no setter,
        /// so it stays fixed for the life of the instance.
        /// </summary>
        private DirectoryObjectReference specificGroup;
        public DirectoryObjectReference SpecificGroup {
            get {
                return this.specificGroup;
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

        private GroupFilterSettings filterSettings;
        public GroupFilterSettings FilterSettings {
            get {
                return this.filterSettings;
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
