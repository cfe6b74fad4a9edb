/*
 * Converts the browsing column settings of a Web UI type configuration in both directions, between
 * the management objects and the web layer's BrowsingColumnsSettings. Reading picks one of two
 * sources. The first is the per-component settings of IAdmWebUIBrowsingColumnsSettings2, used when
 * that interface is usable and lists available columns. Otherwise it reads the plain Columns list,
 * whose visibility entries each carry a component and a priority. Both readers fill one shared
 * case-insensitive set of available column names and one list of per-component columns, which are
 * packed together with the settings' tag hash. Writing goes only through
 * IAdmWebUIBrowsingColumnsSettings2 and fails when the service does not offer it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Resources;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    [ServiceRegistration(typeof(IConfigurationConverter))]
    [ServiceRegistration(typeof(IBrowsingColumnsSettingsConverter))]
    public class BrowsingColumnsSettingsConverter : WebUITypeConfigurationConverter, IBrowsingColumnsSettingsConverter
    {
        /// <summary>
        /// Pairs a column name with its priority from one visibility entry, so that a component's
        /// columns can be ordered by List.Sort. Comparison uses the priority alone, ascending, so a
        /// lower number comes first.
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

            public int CompareTo(ColumnWithPriority other)
            {
                return priority.CompareTo(other.priority);
            }

            public string Column
            {
                get
                {
                    return column;
                }
            }
        }

        public BrowsingColumnsSettingsConverter(ConfigurationConverterContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Public entry for callers that hold only the column settings object; it rejects null and
        /// then reads the object the same way as the type-configuration override.
        /// </summary>
        public BrowsingColumnsSettings ConvertFromAdmConfiguration(IAdmWebUIBrowsingColumnsSettings admSettings)
        {
            if (admSettings == null)
            {
                throw new ArgumentNullException("admSettings");
            }
            return CreateBrowsingColumnsSettings(admSettings);
        }

        /// <summary>
        /// Sets only target.BrowsingColumnsSettings, replacing any value already there.
        /// </summary>
        protected override void ConvertFromAdmConfiguration(IAdmWebUITypeConfiguration source, WebUITypeConfigurationParameters target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            target.BrowsingColumnsSettings = CreateBrowsingColumnsSettings(source.BrowsingColumnsSettings);
        }

        protected override void ConvertToAdmConfiguration(WebUITypeConfigurationParameters source, IAdmWebUITypeConfiguration target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            // A null settings value means there is nothing to write, so the target's columns stay
            // as they are.
            BrowsingColumnsSettings browsingColumnsSettings = source.BrowsingColumnsSettings;
            if (browsingColumnsSettings != null)
            {
                WriteBrowsingColumnsSettings(target, browsingColumnsSettings);
            }
        }

        /// <summary>
        /// Chooses the reader. The IAdmWebUIBrowsingColumnsSettings2 path runs only when that
        /// interface is usable and its AvailableColumns is non-empty; an empty list, or an object
        /// without a working interface, falls back to the Columns list. Either way the same two
        /// collections are filled and handed to the result as arrays.
        /// </summary>
        private BrowsingColumnsSettings CreateBrowsingColumnsSettings(IAdmWebUIBrowsingColumnsSettings admSettings)
        {
            IAdmWebUIBrowsingColumnsSettings2 columnsSettings = GetColumnsSettings2(admSettings);
            // Case-insensitive, so "Name" and "name" count as one column, and the fixed entries
            // the readers add never appear twice.
            HashSet<string> availableColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            List<ComponentListViewColumns> columnsForComponents = new List<ComponentListViewColumns>();
            if (columnsSettings != null)
            {
                if (columnsSettings.AvailableColumns.Length == 0)
                {
                    ReadColumnSettingsFromLegacy(admSettings, availableColumns, columnsForComponents);
                }
                else
                {
                    ReadColumnSettingsFrom(columnsSettings, availableColumns, columnsForComponents);
                }
            }
            else
            {
                ReadColumnSettingsFromLegacy(admSettings, availableColumns, columnsForComponents);
            }
            return new BrowsingColumnsSettings(availableColumns.ToArray(), columnsForComponents.ToArray(), admSettings.GetTagHash());
        }

        /// <summary>
        /// Takes the available list as stored, plus "name". Each component's columns come from its
        /// own stored settings, converted through AdsiConvert.
        /// </summary>
        private void ReadColumnSettingsFrom(IAdmWebUIBrowsingColumnsSettings2 admSettings, HashSet<string> availableColumns, List<ComponentListViewColumns> columnsForComponents)
        {
            availableColumns.Add("name");
            availableColumns.UnionWith(admSettings.AvailableColumns);
            // Walks every value of the component enum, so each value except the three skipped
            // below gets an entry, even when nothing is stored for it.
            ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM[] components = (ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM[])Enum.GetValues(typeof(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM));
            foreach (ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM component in components)
            {
                switch (component)
                {
                    default:
                        {
                            ListViewColumns columns;
                            Interop.Adsi.Utils.IAdmColumnSettings settingsFor = admSettings.GetSettingsFor(component);
                            // With no stored settings the component shows only the name column,
                            // and the other two arguments are null.
                            if (settingsFor == null)
                            {
                                columns = new ListViewColumns(new string[1] { "name" }, null, null);
                            }
                            else
                            {
                                columns = base.Context.AdsiConvert.FromAdmColumnSettings(settingsFor);
                            }
                            columnsForComponents.Add(new ComponentListViewColumns(component, columns));
                            break;
                        }
                    // These three components get no entry at all in the result.
                    case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_USER_CHILDREN:
                    case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_GROUP_MEMBERS:
                    case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_MESSAGE_ROOT:
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the Columns list, where each column names the components it shows in and at what
        /// priority. The list is turned into a per-component map before the results are built.
        /// </summary>
        private static void ReadColumnSettingsFromLegacy(IAdmWebUIBrowsingColumnsSettings admSettings, HashSet<string> availableColumns, List<ComponentListViewColumns> columnsForComponents)
        {
            IAdmWebUIGridViewColumnSettings[] columns = admSettings.Columns;
            // "name" and "adm-VirtualColumnType" are always available, whatever the list holds;
            // the latter is the sort column given to the modification root below.
            availableColumns.Add("name");
            availableColumns.Add("adm-VirtualColumnType");
            Dictionary<ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM, List<ColumnWithPriority>> dictionary = new Dictionary<ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM, List<ColumnWithPriority>>();
            foreach (IAdmWebUIGridViewColumnSettings columnSettings in columns)
            {
                availableColumns.Add(columnSettings.ColumnName);
                IAdmWebUIGridViewColumnVisibilityCustomization[] defaultVisibilityCustomizations = columnSettings.DefaultVisibilityCustomizations;
                // A column with no visibility entries still counts as available, but no component
                // shows it by default.
                if (defaultVisibilityCustomizations == null || defaultVisibilityCustomizations.Length == 0)
                {
                    continue;
                }
                foreach (IAdmWebUIGridViewColumnVisibilityCustomization customization in defaultVisibilityCustomizations)
                {
                    // The first visibility entry for a component creates that component's list and
                    // later entries append to it, so a column listed twice for one component
                    // appears twice.
                    if (!dictionary.TryGetValue(customization.GridViewComponent, out List<ColumnWithPriority> componentColumns))
                    {
                        componentColumns = new List<ColumnWithPriority>();
                        dictionary.Add(customization.GridViewComponent, componentColumns);
                    }
                    componentColumns.Add(new ColumnWithPriority(columnSettings.ColumnName, customization.Priority));
                }
            }
            ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM[] components = (ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM[])Enum.GetValues(typeof(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM));
            foreach (ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM component in components)
            {
                switch (component)
                {
                    default:
                        {
                            // A component that no column names gets just the name column, with no
                            // sort.
                            if (!dictionary.TryGetValue(component, out List<ColumnWithPriority> columnsWithPriority))
                            {
                                ListViewColumns defaultColumns = new ListViewColumns(new string[1] { "name" }, null, null);
                                columnsForComponents.Add(new ComponentListViewColumns(component, defaultColumns));
                                break;
                            }
                            // List.Sort is not stable, so columns that share a priority may come
                            // out in any order. Example: B with priority 1 and A with priority 2
                            // sort to B, A; since neither is "name", the result is name, B, A.
                            columnsWithPriority.Sort();
                            bool hasNameColumn = false;
                            // The capacity leaves room for the name column that may be inserted at
                            // the front.
                            List<string> columnNames = new List<string>(columnsWithPriority.Count + 1);
                            foreach (ColumnWithPriority item in columnsWithPriority)
                            {
                                columnNames.Add(item.Column);
                                if (StringComparer.OrdinalIgnoreCase.Equals(item.Column, "name"))
                                {
                                    hasNameColumn = true;
                                }
                            }
                            // A name column already in the list keeps its sorted place; otherwise
                            // it is put first.
                            if (!hasNameColumn)
                            {
                                columnNames.Insert(0, "name");
                            }
                            ListViewSortParams sortParams = null;
                            // Multivalued attribute editor grids sort by name ascending, and the
                            // modification root sorts by adm-VirtualColumnType ascending; every
                            // other component has no sort.
                            switch (component)
                            {
                                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_ATTRIBUTEEDITOR_MULTIVALUED_DATETIME:
                                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_ATTRIBUTEEDITOR_MULTIVALUED_STRING:
                                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_ATTRIBUTEEDITOR_MULTIVALUED_DN:
                                    sortParams = new ListViewSortParams("name", ListViewSortDirection.Ascending);
                                    break;
                                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_MODIFICATION_ROOT:
                                    sortParams = new ListViewSortParams("adm-VirtualColumnType", ListViewSortDirection.Ascending);
                                    break;
                            }
                            ListViewColumns componentColumns = new ListViewColumns(columnNames.ToArray(), sortParams, null);
                            columnsForComponents.Add(new ComponentListViewColumns(component, componentColumns));
                            break;
                        }
                    case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_USER_CHILDREN:
                    case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_GROUP_MEMBERS:
                    case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_MESSAGE_ROOT:
                        break;
                }
            }
        }

        /// <summary>
        /// Writes into the configuration's existing column settings object. It replaces the
        /// available columns and sets the columns of each component listed in the settings;
        /// components not listed keep what they had.
        /// </summary>
        private void WriteBrowsingColumnsSettings(IAdmWebUITypeConfiguration admConfiguration, BrowsingColumnsSettings settings)
        {
            IAdmWebUIBrowsingColumnsSettings browsingColumnsSettings = admConfiguration.BrowsingColumnsSettings;
            IAdmWebUIBrowsingColumnsSettings2 columnsSettings = GetColumnsSettings2(browsingColumnsSettings);
            // Without a usable IAdmWebUIBrowsingColumnsSettings2 there is nowhere to write, so
            // this throws NotSupportedException with a message naming the service host.
            if (columnsSettings == null)
            {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, base.Context.Service.DnsHostName));
            }
            columnsSettings.AvailableColumns = settings.AvailableColumns.ToArray();
            ComponentListViewColumns[] columnsForComponents = settings.ColumnsForComponents;
            foreach (ComponentListViewColumns componentListViewColumns in columnsForComponents)
            {
                Interop.Adsi.Utils.IAdmColumnSettings admColumnSettings = base.Context.AdsiConvert.ToAdmColumnSettings(componentListViewColumns.Columns);
                columnsSettings.SetSettingsFor(componentListViewColumns.Component, admColumnSettings);
            }

            // The edited object is assigned back to the configuration only after all changes have
            // been made to it.
            admConfiguration.BrowsingColumnsSettings = browsingColumnsSettings;
        }

        /// <summary>
        /// Returns the interface only when the cast succeeds and the ping call does not throw. Any
        /// exception inside the try yields null, which callers read as "use the Columns list". Null
        /// input also gives null.
        /// </summary>
        private static IAdmWebUIBrowsingColumnsSettings2 GetColumnsSettings2(IAdmWebUIBrowsingColumnsSettings admSettings)
        {
            IAdmWebUIBrowsingColumnsSettings2 admWebUIBrowsingColumnsSettings;
            try
            {
                admWebUIBrowsingColumnsSettings = (admSettings as IAdmWebUIBrowsingColumnsSettings2);
                if (admWebUIBrowsingColumnsSettings != null)
                {
                    admWebUIBrowsingColumnsSettings.PingIAdmWebUIBrowsingColumnsSettings2();
                }
            }
            catch (Exception)
            {
                admWebUIBrowsingColumnsSettings = null;
            }
            return admWebUIBrowsingColumnsSettings;
        }
    }
}
