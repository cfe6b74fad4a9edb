/*
 * Converts legacy per-column grid settings into per-view column settings for the browsing UI.
 * ConvertFromLegacy first groups the legacy columns by the grid view that each visibility
 * customization targets, keeping that customization's priority. In the same pass it adds every
 * legacy column name to the available-column list. It then walks every value of the grid view
 * component enumeration, skips three of them, and writes a column setup for each remaining view
 * through SetSettingsFor. The nested ColumnWithPriority type lets those groups be sorted by
 * priority, and the available-column list is written back only after all views are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Management.WebUI.Browsing
{
    public static class AdmWebUIBrowsingColumnsSettingsConverter
    {
        /// <summary>
        /// Pairs a column name with the priority taken from one legacy visibility customization.
        /// Ordering compares priorities alone, ascending, so a lower number sorts earlier and the
        /// name plays no part.
        /// </summary>
        private class ColumnWithPriority : IComparable<ColumnWithPriority>
        {
            private string column;
            private int priority;

            public ColumnWithPriority(string column, int priority)
            {
                this.column = column;
                this.priority = priority;
            }

            #region IComparable<ColumnWithPriority> Members

            /// <summary>
            /// Returns the sign of the priority comparison. A null argument throws, though the
            /// lists sorted here never hold null entries.
            /// </summary>
            public int CompareTo(ColumnWithPriority other)
            {
                if (other == null)
                {
                    throw new ArgumentNullException("other");
                }

                return priority.CompareTo(other.priority);
            }

            #endregion

            public string Column
            {
                get
                {
                    return column;
                }
            }
        }

        /// <summary>
        /// Both arguments are required. columnsSettings is read for its current available columns
        /// and then updated in place, once for each handled view and once for its available-column
        /// list. legacyColumnSettings supplies the column names and their per-view priorities.
        /// </summary>
        public static void ConvertFromLegacy(IAdmWebUIBrowsingColumnsSettings2 columnsSettings, IAdmWebUIGridViewColumnSettings[] legacyColumnSettings)
        {
            if (columnsSettings == null)
            {
                throw new ArgumentNullException("columnsSettings");
            }

            if (legacyColumnSettings == null)
            {
                throw new ArgumentNullException("legacyColumnSettings");
            }

            // Starts from the columns already listed as available; Enumerable.ToList throws if
            // AvailableColumns is null. Entries are appended without removing duplicates, so a
            // name already present, or listed by more than one legacy setting, can appear several
            // times.
            List<string> availableColumns = columnsSettings.AvailableColumns.ToList();
            // The name column is added unconditionally because every view set below includes it.
            availableColumns.Add("name");

            Dictionary<ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM, List<ColumnWithPriority>> columnsForGridViews = new Dictionary<ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM, List<ColumnWithPriority>>();
            foreach (IAdmWebUIGridViewColumnSettings columnSetting in legacyColumnSettings)
            {
                // Every legacy column becomes available, even one with no visibility
                // customizations.
                availableColumns.Add(columnSetting.ColumnName);
                IAdmWebUIGridViewColumnVisibilityCustomization[] visibilityCustomizations = columnSetting.DefaultVisibilityCustomizations;
                // A column with no customizations reaches no view, so it only enlarges the
                // available list.
                if (visibilityCustomizations != null && visibilityCustomizations.Length != 0)
                {
                    foreach (IAdmWebUIGridViewColumnVisibilityCustomization visibilityCustomization in visibilityCustomizations)
                    {
                        List<ColumnWithPriority> justColumns;
                        // Keeps one list per grid view component, created the first time a
                        // customization names that view.
                        if (!columnsForGridViews.TryGetValue(visibilityCustomization.GridViewComponent, out justColumns))
                        {
                            justColumns = new List<ColumnWithPriority>();
                            columnsForGridViews.Add(visibilityCustomization.GridViewComponent, justColumns);
                        }

                        justColumns.Add(new ColumnWithPriority(columnSetting.ColumnName, visibilityCustomization.Priority));
                    }
                }
            }

            // Enum.GetValues visits each defined component, so views without any legacy
            // customization still get a setting.
            foreach (ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM component in Enum.GetValues(typeof(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM)))
            {
                switch (component)
                {
                    // These three components are left untouched, and no SetSettingsFor call is
                    // made for them.
                    case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENTS_UNSPECIFIED:
                    case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENTS_BUSINESS_UNIT_VIEWER:
                    case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENTS_REPORTS_COMPONENT:
                        break;
                    default:
                        List<ColumnWithPriority> justColumns;
                        // A view that no customization named gets only the name column and no
                        // custom sort.
                        if (!columnsForGridViews.TryGetValue(component, out justColumns))
                        {
                            IAdmColumnSettings columnSetting = new AdmColumnSettings(new string[] { "name" }, false, null, false, false, null);
                            columnsSettings.SetSettingsFor(component, columnSetting);
                        }
                        else
                        {
                            // Sorts ascending by priority. List.Sort is not stable, so columns
                            // sharing a priority have no guaranteed relative order.
                            justColumns.Sort();
                            bool hasNameColumn = false;
                            List<string> columns = new List<string>(justColumns.Count + 1);
                            foreach (ColumnWithPriority columnWithPriority in justColumns)
                            {
                                columns.Add(columnWithPriority.Column);
                                // The comparison ignores case, so a legacy column called Name
                                // counts as the name column and keeps its priority position.
                                if (StringComparer.OrdinalIgnoreCase.Equals(columnWithPriority.Column, "name"))
                                {
                                    hasNameColumn = true;
                                }
                            }

                            if (!hasNameColumn)
                            {
                                // Example: priorities mail 2 and department 1 sort to department,
                                // mail; with no name column the result is name, department, mail.
                                columns.Insert(0, "name");
                            }

                            bool useCustomSort = false;
                            string customSortColumn = null;
                            // Only four views get a custom sort. The search, team and department
                            // views sort by name, and the managed-objects view sorts by the
                            // adm-VirtualColumnType column. Every other view keeps useCustomSort
                            // false and a null sort column.
                            switch (component)
                            {
                                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENTS_SEARCH_COMPONENT:
                                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENTS_MY_TEAM_COMPONENT:
                                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENTS_MY_DEPARTMENT_COMPONENT:
                                    useCustomSort = true;
                                    customSortColumn = "name";
                                    break;
                                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENTS_MY_MANAGED_OBJECTS_COMPONENT:
                                    useCustomSort = true;
                                    customSortColumn = "adm-VirtualColumnType";
                                    break;
                            }

                            IAdmColumnSettings columnSetting = new AdmColumnSettings(
                                columns.ToArray(),
                                useCustomSort,
                                customSortColumn,
                                false,
                                false,
                                null);
                            columnsSettings.SetSettingsFor(component, columnSetting);
                        }

                        break;
                }
            }

            // Written last, so the list holds name and every legacy column name gathered above.
            columnsSettings.AvailableColumns = availableColumns.ToArray();
        }
    }
}
