/*
 * Describes how a target group is chosen: a selection type, an optional specific group, an
 * optional base container, group filter settings, and search and column options. Only
 * filterSettings is required; every other reference may be null.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.Directory;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public class TargetGroupSelection
    {
        private readonly ADM_WEBUI_TARGETGROUPSELECTION_ENUM selectionType;

        private DirectoryObjectReference specificGroup;

        private readonly bool multipleSelectionEnabled;

        private readonly bool baseContainerEnabled;

        private DirectoryObjectReference baseContainer;

        private GroupFilterSettings filterSettings;

        private readonly bool autoStartSearchEnabled;

        private readonly ColumnSettingsCustomization columnsCustomization;

        /// <summary>
        /// Flags and references are stored independently. For example, baseContainerEnabled true
        /// with baseContainer null is accepted, so readers should test the reference itself rather
        /// than rely on the flag.
        /// </summary>
        public TargetGroupSelection(ADM_WEBUI_TARGETGROUPSELECTION_ENUM selectionType,
                                    [CanBeNull]DirectoryObjectReference specificGroup,
                                    bool multipleSelectionEnabled,
                                    bool baseContainerEnabled,
                                    [CanBeNull]DirectoryObjectReference baseContainer,
                                    [NotNull]GroupFilterSettings filterSettings,
                                    bool autoStartSearchEnabled,
                                    [CanBeNull]ColumnSettingsCustomization columnsCustomization)
        {
            // A null filter throws before any field is set. The fully qualified
            // System.ArgumentNullException is needed because this file has no using directive for
            // System.
            if (filterSettings == null)
            {
                throw new System.ArgumentNullException("filterSettings");
            }

            this.selectionType = selectionType;
            this.specificGroup = specificGroup;
            this.multipleSelectionEnabled = multipleSelectionEnabled;
            this.baseContainerEnabled = baseContainerEnabled;
            this.baseContainer = baseContainer;
            this.filterSettings = filterSettings;
            this.autoStartSearchEnabled = autoStartSearchEnabled;
            this.columnsCustomization = columnsCustomization;
        }

        public ADM_WEBUI_TARGETGROUPSELECTION_ENUM SelectionType => selectionType;

        [CanBeNull]
        public DirectoryObjectReference SpecificGroup => specificGroup;

        public bool MultipleSelectionEnabled => multipleSelectionEnabled;

        public bool BaseContainerEnabled => baseContainerEnabled;

        [CanBeNull]
        public DirectoryObjectReference BaseContainer => baseContainer;

        [NotNull]
        public GroupFilterSettings FilterSettings => filterSettings;

        public bool AutoStartSearchEnabled => autoStartSearchEnabled;

        /// <summary>
        /// Null is kept as null here, unlike the allowed-type list in TargetObjectSelection, which
        /// is replaced with an empty collection.
        /// </summary>
        [CanBeNull]
        public ColumnSettingsCustomization ColumnsCustomization => columnsCustomization;
    }
}
