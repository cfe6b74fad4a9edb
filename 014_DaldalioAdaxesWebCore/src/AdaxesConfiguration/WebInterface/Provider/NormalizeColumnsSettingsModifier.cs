/*
 * Removes column names that are not in the configuration's list of available columns from every
 * column setting it reaches in a web interface configuration. It covers the app-wide component
 * columns, the actions in each action group, the ungrouped actions, and the create, modify, view
 * and rename forms of each object type. ModifyConfiguration builds one case-insensitive set of
 * available names and passes it down a chain of EnsureColumnsNormalized overloads, one per DTO
 * type, until a ColumnsDto is reached. That overload drops unknown visible columns, and any sort
 * or group setting naming an unknown column, and returns the original instance when nothing
 * changes. Results land in the configuration only where the code assigns them: by replacing the
 * app-wide columns settings, or by writing back CustomizedValue on a columns customization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
    /// <summary>
    /// Configuration modifier whose only work happens in ModifyConfiguration; the private static
    /// overloads below carry the traversal down to individual column settings.
    /// </summary>
    public class NormalizeColumnsSettingsModifier : WebUIConfigurationModifier
    {
        public override string Id => "NormalizeColumnsSettingsModifier";

        /// <summary>
        /// Throws ArgumentNullException for null input. It does nothing when the configuration is
        /// not a WebInterfaceConfiguration or has no list of available columns, since without that
        /// list there is nothing to check column names against.
        /// </summary>
        public override void ModifyConfiguration(WebInterfaceConfigurationBase configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            WebInterfaceConfiguration c = configuration as WebInterfaceConfiguration;
            if (c == null)
            {
                return;
            }

            if (c.Columns.AvailableColumns == null)
            {
                return;
            }

            // Ordinal, case-insensitive lookup: a visible column "displayName" counts as available
            // when the list holds "DisplayName". Duplicate names in the list collapse into one
            // entry.
            HashSet<string> availableColumns = new HashSet<string>(c.Columns.AvailableColumns, StringComparer.OrdinalIgnoreCase);

            // == Browsing settings ==

            // -- App-wide component columns settings --

            ComponentColumnsDto[] originalAppWideColumnSettings = c.Columns.ComponentColumns;
            // Returns the very same array reference when no entry changed, so the reference
            // comparison below tells whether the settings need rewriting.
            ComponentColumnsDto[] normalizedAppWideColumnSettings = EnsureColumnsNormalized(
                originalAppWideColumnSettings,
                availableColumns);
            if (originalAppWideColumnSettings != normalizedAppWideColumnSettings)
            {
                // The settings object is replaced rather than edited in place, carrying over
                // AvailableColumns and TagHash from the old one; ToArray adds one more copy of the
                // already new array.
                c.Columns = new BrowsingColumnsSettingsDto
                {
                    AvailableColumns = c.Columns.AvailableColumns,
                    ComponentColumns = normalizedAppWideColumnSettings.ToArray(),
                    TagHash = c.Columns.TagHash
                };
            }

            // == Actions settings ==

            ActionsSettingsDto actions = c.Actions;

            // -- Action Group --

            foreach (ActionGroupDto actionGroup in actions.Groups)
            {
                // Each group's actions are normalized the same way as the ungrouped actions that
                // follow, with the same available-column set.
                EnsureColumnsNormalized(actionGroup.Actions, availableColumns);
            }

            // -- Ungrouped Actions --

            EnsureColumnsNormalized(actions.Actions, availableColumns);

            // == FormsAndViews settings ==

            foreach (ObjectTypeConfigurationDto objectType in c.FormsAndViews.ObjectTypes)
            {
                // Each of the four forms of an object type is normalized on its own; none of these
                // calls stores a return value, so changes reach the configuration through the
                // customizations they visit.
                EnsureColumnsNormalized(objectType.CreateForm, availableColumns);
                EnsureColumnsNormalized(objectType.ModifyForm, availableColumns);
                EnsureColumnsNormalized(objectType.ObjectView, availableColumns);
                EnsureColumnsNormalized(objectType.RenameForm, availableColumns);
            }
        }

        /// <summary>
        /// Copy-on-write over an array of per-component column settings. Nothing is allocated until
        /// the first entry whose ColumnsDto comes back as a different instance. The earlier entries
        /// are then copied by reference, and from that point every entry, changed or not, is added
        /// as a new ComponentColumnsDto pairing the component with its columns. Example: with three
        /// entries where only the second changes, the result holds the original first entry and new
        /// wrappers for the second and third.
        /// </summary>
        private static ComponentColumnsDto[] EnsureColumnsNormalized(
            ComponentColumnsDto[] columnsForComponents,
            HashSet<string> availableColumns)
        {
            // Stays null while every entry is unchanged; if it is still null after the loop, the
            // input array itself is returned.
            List<ComponentColumnsDto> normalizedList = null;

            for (int settingIdx = 0; settingIdx < columnsForComponents.Length; ++settingIdx)
            {
                GridViewComponent component = columnsForComponents[settingIdx].Component;
                ColumnsDto columns = columnsForComponents[settingIdx].Columns;
                ColumnsDto normalizedColumns = EnsureColumnsNormalized(columns, availableColumns);
                // Once the list exists, every remaining entry must go into it so the result keeps
                // the full sequence in the original order.
                if (normalizedList != null)
                {
                    normalizedList.Add(new ComponentColumnsDto()
                    {
                        Component = component,
                        Columns = normalizedColumns
                    });
                }
                else if (!ReferenceEquals(columns, normalizedColumns))
                {
                    // Copy all previous unchanged items to the new list
                    normalizedList = new List<ComponentColumnsDto>(columnsForComponents.Length);
                    for (int unchangedItemIdx = 0; unchangedItemIdx < settingIdx; ++unchangedItemIdx)
                    {
                        normalizedList.Add(columnsForComponents[unchangedItemIdx]);
                    }
                    // Add the item which has been changed
                    normalizedList.Add(new ComponentColumnsDto()
                    {
                        Component = component,
                        Columns = normalizedColumns
                    });
                }
            }

            return
                normalizedList?.ToArray() ??
                columnsForComponents; // Unchanged
        }

        /// <summary>
        /// Returns the input ColumnsDto when it names only available columns; otherwise builds a
        /// new one. Visible columns are filtered lazily: a list is created at the first unavailable
        /// column, seeded with the columns before it, and then receives only available ones.
        /// Example: with available {Name, Email}, visible [Name, Phone, Email] and SortBy on Phone,
        /// the list starts at Phone as [Name] and gains Email. The result is [Name, Email] with no
        /// sort; GroupBy stays if its column is available.
        /// </summary>
        private static ColumnsDto EnsureColumnsNormalized(
            ColumnsDto columns,
            HashSet<string> availableColumns)
        {
            List<string> normalizedVisibleColumns = null;

            for (int columnIdx = 0; columnIdx < columns.VisibleColumns.Length; ++columnIdx)
            {
                string column = columns.VisibleColumns[columnIdx];
                if (!availableColumns.Contains(column))
                {
                    // Remove the unsupported column

                    if (normalizedVisibleColumns == null)
                    {
                        // Capacity is the original length, an upper bound for the filtered list.
                        normalizedVisibleColumns = new List<string>(columns.VisibleColumns.Length);
                        // Copy all previous unchanged columns to the normalized list
                        for (int unchangedColIdx = 0; unchangedColIdx < columnIdx; ++unchangedColIdx)
                        {
                            normalizedVisibleColumns.Add(columns.VisibleColumns[unchangedColIdx]);
                        }
                    }
                }
                else
                {
                    // While no unavailable column has been seen the list is null and nothing is
                    // added, because the prefix is copied in one go when the first unavailable
                    // column appears.
                    normalizedVisibleColumns?.Add(column);
                }
            }

            // Sorting by unsupported column will have no effect
            bool removeSortBy = false;
            // A null SortBy or GroupBy is left as it is; only one naming an unavailable column is
            // cleared.
            if (columns.SortBy != null &&
                !availableColumns.Contains(columns.SortBy.Column))
            {
                removeSortBy = true;
            }

            // Grouping by unsupported column will have no effect
            bool removeGroupBy = false;
            if (columns.GroupBy != null &&
                !availableColumns.Contains(columns.GroupBy))
            {
                removeGroupBy = true;
            }

            // Returning the same instance here is what lets the array overload keep unchanged
            // entries without copying them.
            if (normalizedVisibleColumns == null &&
                !removeSortBy &&
                !removeGroupBy)
            {
                return columns; // Unchanged
            }

            // Create new columns settings with only supported columns
            return new ColumnsDto(
                normalizedVisibleColumns != null ?
                    normalizedVisibleColumns.ToArray() :
                    columns.VisibleColumns.ToArray(),
                removeSortBy ? null : columns.SortBy,
                removeGroupBy ? null : columns.GroupBy);
        }

        // == Actions settings ==

        private static void EnsureColumnsNormalized(IList<ActionDtoBase> actions, HashSet<string> availableColumns)
        {
            // Visits every action in list order, each handled by the per-action overload below.
            foreach (ActionDtoBase actionBase in actions)
            {
                EnsureColumnsNormalized(actionBase, availableColumns);
            }
        }

        /// <summary>
        /// Dispatches on the action's runtime type. Group-member management and object creation are
        /// checked before the general target-object branch; inside that branch, modify, restore,
        /// container, group and view actions are tried in that order. Each matched branch
        /// normalizes the action's selection columns and, when one is set, its customized form or
        /// settings, then returns.
        /// </summary>
        private static void EnsureColumnsNormalized(ActionDtoBase actionBase, HashSet<string> availableColumns)
        {
            ManageGroupMembersActionDto groupMembersActionDto = actionBase as ManageGroupMembersActionDto;
            if (groupMembersActionDto != null)
            {
                EnsureColumnsNormalized(groupMembersActionDto.GroupSelection, availableColumns);

                // The customization or its customized value may be null; then only the group
                // selection is normalized.
                if (groupMembersActionDto.MemberManagementCustomization?.CustomizedValue != null)
                {
                    EnsureColumnsNormalized(
                        groupMembersActionDto.MemberManagementCustomization.CustomizedValue,
                        availableColumns);
                }

                return;
            }

            // Creation actions have their location selection normalized; the customized form view
            // is normalized only when one is set.
            CreateObjectActionDto createObjectActionDto = actionBase as CreateObjectActionDto;
            if (createObjectActionDto != null)
            {
                EnsureColumnsNormalized(createObjectActionDto.LocationSelection, availableColumns);

                if (createObjectActionDto.FormCustomization.CustomizedView != null)
                {
                    EnsureColumnsNormalized(
                        createObjectActionDto.FormCustomization.CustomizedView,
                        availableColumns);
                }

                return;
            }

            // Every target-object action gets its object selection normalized before the subtype
            // checks below.
            TargetObjectActionDtoBase targetObjectActionDtoBase = actionBase as TargetObjectActionDtoBase;
            if (targetObjectActionDtoBase != null)
            {
                EnsureColumnsNormalized(targetObjectActionDtoBase.ObjectSelection, availableColumns);

                ModifyObjectActionDto modifyObjectActionDto = actionBase as ModifyObjectActionDto;
                if (modifyObjectActionDto != null)
                {
                    if (modifyObjectActionDto.FormCustomization.CustomizedView != null)
                    {
                        EnsureColumnsNormalized(
                            modifyObjectActionDto.FormCustomization.CustomizedView,
                            availableColumns);
                    }

                    return;
                }

                // Returns only when the restore settings carry a location selection. A restore
                // action without one, like any action not matched yet, continues to the container,
                // group and view checks.
                RestoreDeletedObjectActionDto restoreActionDto = actionBase as RestoreDeletedObjectActionDto;
                if (restoreActionDto?.SettingsCustomization?.CustomizedValue?.LocationSelection != null)
                {
                    EnsureColumnsNormalized(
                        restoreActionDto.SettingsCustomization.CustomizedValue.LocationSelection,
                        availableColumns);

                    return;
                }

                TargetObjectContainerActionDtoBase targetObjectContainerActionDtoBase =
                    actionBase as TargetObjectContainerActionDtoBase;
                if (targetObjectContainerActionDtoBase != null)
                {
                    EnsureColumnsNormalized(targetObjectContainerActionDtoBase.LocationSelection, availableColumns);

                    // Inside the container branch, a copy action's customized form view is
                    // normalized as well; other container actions stop after the location
                    // selection.
                    CopyObjectActionDto copyObjectActionDto = actionBase as CopyObjectActionDto;
                    if (copyObjectActionDto?.FormCustomization.CustomizedView != null)
                    {
                        EnsureColumnsNormalized(
                            copyObjectActionDto.FormCustomization.CustomizedView,
                            availableColumns);
                    }

                    return;
                }

                TargetObjectGroupActionDtoBase targetObjectGroupActionDtoBase =
                    actionBase as TargetObjectGroupActionDtoBase;
                if (targetObjectGroupActionDtoBase != null)
                {
                    EnsureColumnsNormalized(targetObjectGroupActionDtoBase.GroupSelection, availableColumns);

                    return;
                }

                // Last case: a view action with a customized view. Any other target-object action
                // has only its object selection normalized.
                ViewObjectActionDto viewObjectActionDto = actionBase as ViewObjectActionDto;
                if (viewObjectActionDto?.ViewCustomization.CustomizedView != null)
                {
                    EnsureColumnsNormalized(
                        viewObjectActionDto.ViewCustomization.CustomizedView,
                        availableColumns);
                }
            }
        }

        /// <summary>
        /// This and the next two selection overloads do the same thing: pass ColumnsSettings on
        /// when it is set and skip it when null.
        /// </summary>
        private static void EnsureColumnsNormalized(
            LocationSelectionDto targetContainerSelection,
            HashSet<string> availableColumns)
        {
            if (targetContainerSelection.ColumnsSettings != null)
            {
                EnsureColumnsNormalized(targetContainerSelection.ColumnsSettings, availableColumns);
            }
        }

        private static void EnsureColumnsNormalized(
            TargetObjectSelectionDto targetObjectSelection,
            HashSet<string> availableColumns)
        {
            if (targetObjectSelection.ColumnsSettings != null)
            {
                EnsureColumnsNormalized(targetObjectSelection.ColumnsSettings, availableColumns);
            }
        }

        private static void EnsureColumnsNormalized(
            TargetGroupSelectionDto targetGroupSelection,
            HashSet<string> availableColumns)
        {
            if (targetGroupSelection.ColumnsSettings != null)
            {
                EnsureColumnsNormalized(targetGroupSelection.ColumnsSettings, availableColumns);
            }
        }

        // == FormsAndViews settings ==

        private static void EnsureColumnsNormalized(
            DirectoryObjectViewDto view,
            HashSet<string> availableColumns)
        {
            // Default settings are visited unconditionally, while the Azure and on-premises
            // variants are optional and visited only when set.
            EnsureColumnsNormalized(view.Default, availableColumns);

            if (view.Azure != null)
            {
                EnsureColumnsNormalized(view.Azure, availableColumns);
            }

            if (view.OnPrem != null)
            {
                EnsureColumnsNormalized(view.OnPrem, availableColumns);
            }
        }

        /// <summary>
        /// Picks the handling for each section of a view by its type. Member-of and members
        /// sections forward their management settings, and child-objects sections forward their
        /// column settings when set. Directory-properties sections are handled per item, and
        /// sections of any other type are passed over.
        /// </summary>
        private static void EnsureColumnsNormalized(
            DirectoryObjectViewSettingsDto viewSettings,
            HashSet<string> availableColumns)
        {
            foreach (DirectoryObjectViewSectionDtoBase viewSection in viewSettings.Sections)
            {
                MemberOfSectionDto memberOfSection = viewSection as MemberOfSectionDto;
                if (memberOfSection != null)
                {
                    EnsureColumnsNormalized(memberOfSection.ManageMemberOfSettings, availableColumns);
                    continue;
                }

                MembersSectionDto membersSection = viewSection as MembersSectionDto;
                if (membersSection != null)
                {
                    EnsureColumnsNormalized(membersSection.MemberManagement, availableColumns);
                    continue;
                }

                ChildObjectsSectionDto childObjectsSection = viewSection as ChildObjectsSectionDto;
                if (childObjectsSection != null)
                {
                    // Child-object sections without column settings are skipped.
                    if (childObjectsSection.ColumnsSettings != null)
                    {
                        EnsureColumnsNormalized(childObjectsSection.ColumnsSettings, availableColumns);
                    }

                    continue;
                }

                DirectoryPropertiesSectionDto directoryPropertiesSection = viewSection as DirectoryPropertiesSectionDto;
                if (directoryPropertiesSection != null)
                {
                    EnsureColumnsNormalized(directoryPropertiesSection, availableColumns);
                }
            }
        }

        private static void EnsureColumnsNormalized(
            DirectoryPropertiesSectionDto section,
            HashSet<string> availableColumns)
        {
            foreach (DirectoryPropertiesSectionItemDto item in section.Items)
            {
                // Only items whose parameters are of the DN-parameter type and carry column
                // settings are visited; other items are ignored.
                DirectoryPropertiesSectionItemDnParamsDto itemDnParams =
                    item.Parameters as DirectoryPropertiesSectionItemDnParamsDto;
                if (itemDnParams != null &&
                    itemDnParams.ColumnsSettings != null)
                {
                    EnsureColumnsNormalized(itemDnParams.ColumnsSettings, availableColumns);
                }
            }
        }

        /// <summary>
        /// Member-management settings, like the member-of settings below, forward their column
        /// settings only when present.
        /// </summary>
        private static void EnsureColumnsNormalized(
            ManageGroupMembersSettingsDto settings,
            HashSet<string> availableColumns)
        {
            if (settings.ColumnsSettings != null)
            {
                EnsureColumnsNormalized(settings.ColumnsSettings, availableColumns);
            }
        }

        private static void EnsureColumnsNormalized(
            ManageMemberOfSettingsDto settings,
            HashSet<string> availableColumns)
        {
            if (settings.ColumnsSettings != null)
            {
                EnsureColumnsNormalized(settings.ColumnsSettings, availableColumns);
            }
        }

        /// <summary>
        /// Customizations end the traversal: the customized ColumnsDto is replaced by its
        /// normalized form. When nothing changed, the same instance is assigned back, so the
        /// assignment has no visible effect. A null customized value means nothing is customized
        /// and is left alone.
        /// </summary>
        private static void EnsureColumnsNormalized(
            ColumnsCustomizationDto columnsCustomization,
            HashSet<string> availableColumns)
        {
            if (columnsCustomization.CustomizedValue != null)
            {
                columnsCustomization.CustomizedValue = EnsureColumnsNormalized(
                    columnsCustomization.CustomizedValue,
                    availableColumns);
            }
        }
    }
}
