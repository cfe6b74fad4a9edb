/*
 * Converts browsing column settings in both directions between the service's ADSI configuration
 * object and the web-side BrowsingColumnsSettings. On read, CreateBrowsingColumnsSettings uses
 * GetColumnsSettings2 to probe for the newer settings interface. If that interface is present and
 * has available columns, per-component column lists are read from it directly; otherwise they are
 * rebuilt from the legacy column definitions and their visibility priorities. On write, the newer
 * interface is required, and a NotSupportedException is thrown without it. Both read paths skip
 * the unknown, virtual-columns-management and Exchange-management-policies components, and they
 * make sure "name" is an available column.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Web.Common.Core.ListView;
using Daldalio.Adaxes.Web.Common.Resources;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Daldalio.Adaxes.Web.Common.Configuration.Browsing
{
	/// <summary>
	/// Provides conversion of the Web UI columns settings.
	/// </summary>
	public class BrowsingColumnsSettingsConverter : WebUITypeConfigurationConverter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BrowsingColumnsSettingsConverter"/> class.
		/// </summary>
		/// <param name="context">The converter's context.</param>
		public BrowsingColumnsSettingsConverter(ConfigurationConverterContext context)
			: base(context)
		{
		}

		/// <summary>
		/// Converts the settings from the <see cref="IAdmWebUITypeConfiguration"/> instance
		/// to the <see cref="BrowsingColumnsSettings"/> instance.
		/// </summary>
		/// <param name="source">The source <see cref="IAdmWebUITypeConfiguration"/> instance.</param>
		/// <param name="target">The target <see cref="BrowsingColumnsSettings"/> instance.</param>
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

			// The converted settings replace whatever the target held before.
			target.BrowsingColumnsSettings = CreateBrowsingColumnsSettings(source.BrowsingColumnsSettings);
		}

		/// <summary>
		/// Converts the settings from the <see cref="WebUITypeConfigurationParameters"/> instance
		/// to the <see cref="IAdmWebUITypeConfiguration"/> instance.
		/// </summary>
		/// <param name="source">The source <see cref="WebUITypeConfigurationParameters"/> instance.</param>
		/// <param name="target">The target <see cref="IAdmWebUITypeConfiguration"/> instance.</param>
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

			// A null BrowsingColumnsSettings on the source leaves the target's column settings
			// untouched.
			if (source.BrowsingColumnsSettings != null)
			{
				WriteBrowsingColumnsSettings(target, source.BrowsingColumnsSettings);
			}
		}

		private BrowsingColumnsSettings CreateBrowsingColumnsSettings(IAdmWebUIBrowsingColumnsSettings admSettings)
		{
			// This is null when the object lacks the newer interface or the probe call throws;
			// either case takes the legacy path.
			IAdmWebUIBrowsingColumnsSettings2 columnsSettings2 = GetColumnsSettings2(admSettings);

			// The case-insensitive set collapses "Name" and "name" into one entry, and the order
			// of the resulting array is not defined by the set.
			var availableColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			var columnsForComponents = new List<ComponentListViewColumns>();

			if (columnsSettings2 != null)
			{
				// An empty list from the newer interface is treated as not yet configured there,
				// so the legacy column definitions are used instead.
				if (columnsSettings2.AvailableColumns.Length == 0)
				{
					ReadColumnSettingsFromLegacy(admSettings, availableColumns, columnsForComponents);
				}
				else
				{
					ReadColumnSettingsFrom(columnsSettings2, availableColumns, columnsForComponents);
				}
			}
			else
			{
				ReadColumnSettingsFromLegacy(admSettings, availableColumns, columnsForComponents);
			}
			
			// The tag hash always comes from the legacy interface object, whichever path filled
			// the lists.
			return new BrowsingColumnsSettings(availableColumns.ToArray(), columnsForComponents.ToArray(), admSettings.GetTagHash());
		}

		private void ReadColumnSettingsFrom(IAdmWebUIBrowsingColumnsSettings2 admSettings, HashSet<string> availableColumns,
			List<ComponentListViewColumns> columnsForComponents)
		{
			// "name" is added so that it is available even if the service list omits it.
			availableColumns.Add("name");
			availableColumns.UnionWith(admSettings.AvailableColumns);

			// Every enum value is visited, so each component except the three skipped ones gets
			// exactly one entry.
			foreach (ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM component in Enum.GetValues(typeof(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM)))
			{
				switch (component)
				{
					case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_UNKNOWN:
					case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_VIRTUALCOLUMNSMANAGEMENT:
					case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_EXCHANGEMANAGEMENTPOLICIES:
						break;
					default:
						ListViewColumns columns;
						IAdmColumnSettings settings = admSettings.GetSettingsFor(component);
						// With no stored settings, the component shows only the name column and
						// gets no sort parameters.
						if (settings == null)
						{
							columns = new ListViewColumns(new[] { "name" });
						}
						else
						{
							columns = Context.AdsiConvert.FromAdmColumnSettings(settings);
						}

						columnsForComponents.Add(new ComponentListViewColumns(component, columns));
						break;
				}
			}
		}

		private void ReadColumnSettingsFromLegacy(IAdmWebUIBrowsingColumnsSettings admSettings, HashSet<string> availableColumns,
			List<ComponentListViewColumns> columnsForComponents)
		{
			var columns = admSettings.Columns;

			availableColumns.Add("name");
			// adm-VirtualColumnType is made available because the scheduled tasks component below
			// sorts by it.
			availableColumns.Add("adm-VirtualColumnType");

			// Maps each component to the columns shown in it, each with its priority, taken from
			// the columns' default visibility customizations.
			var priorities = new Dictionary<ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM, List<ColumnWithPriority>>();

			foreach (var column in columns)
			{
				availableColumns.Add(column.ColumnName);

				IAdmWebUIGridViewColumnVisibilityCustomization[] visibilities = column.DefaultVisibilityCustomizations;
				// A column with a null or empty customization list is still available but appears
				// in no component's default list.
				if (visibilities != null && visibilities.Length > 0)
				{
					foreach (IAdmWebUIGridViewColumnVisibilityCustomization visibility in visibilities)
					{
						List<ColumnWithPriority> compomentColumns;
						if (!priorities.TryGetValue(visibility.GridViewComponent, out compomentColumns))
						{
							compomentColumns = new List<ColumnWithPriority>();
							priorities.Add(visibility.GridViewComponent, compomentColumns);
						}

						compomentColumns.Add(new ColumnWithPriority(column.ColumnName, visibility.Priority));
					}
				}
			}

			foreach (ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM component in Enum.GetValues(typeof(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM)))
			{
				switch (component)
				{
					case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_UNKNOWN:
					case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_VIRTUALCOLUMNSMANAGEMENT:
					case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_EXCHANGEMANAGEMENTPOLICIES:
						break;
					default:
						ListViewColumns listViewColumns;
						List<ColumnWithPriority> visibilities;
						if (!priorities.TryGetValue(component, out visibilities))
						{
							// A component that no column customizes gets a name-only list with no
							// sort.
							listViewColumns = new ListViewColumns(new[] { "name" });
							columnsForComponents.Add(new ComponentListViewColumns(component, listViewColumns));
						}
						else
						{
							// The sort orders by ascending priority through
							// ColumnWithPriority.CompareTo, and List.Sort is not stable, so
							// columns with equal priority may swap. Example: mail with priority 2
							// and department with priority 1 become [department, mail].
							visibilities.Sort();
							var includeName = false;
							var availableComponentColumns = new List<string>(visibilities.Count + 1);
							foreach (var visibility in visibilities)
							{
								availableComponentColumns.Add(visibility.Column);
								if (StringComparer.OrdinalIgnoreCase.Equals(visibility.Column, "name")) // not case sensitive
								{
									includeName = true;
								}
							}

							// "name" is prepended only when it is missing, so [department, mail]
							// becomes [name, department, mail]. If name carries its own priority,
							// it keeps its sorted position.
							if (!includeName)
							{
								availableComponentColumns.Insert(0, "name");
							}

							// Only the dashboard, members and group membership components sort by
							// name, and scheduled tasks sort by adm-VirtualColumnType; every other
							// component gets null sort parameters.
							ListViewSortParams sortParams = null;
							switch (component)
							{
								case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_DASHBOARD:
								case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_MEMBERS:
								case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_GROUPMEMBERSHIP:
									sortParams = new ListViewSortParams("name", ListViewSortDirection.Asc);
									break;
								case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_SCHEDULEDTASKS:
									sortParams = new ListViewSortParams("adm-VirtualColumnType", ListViewSortDirection.Asc);
									break;
							}

							listViewColumns = new ListViewColumns(availableComponentColumns.ToArray(), sortParams);
							columnsForComponents.Add(new ComponentListViewColumns(component, listViewColumns));
						}

						break;
				}
			}
		}

		private void WriteBrowsingColumnsSettings(IAdmWebUITypeConfiguration admConfiguration, BrowsingColumnsSettings settings)
		{
			IAdmWebUIBrowsingColumnsSettings admSettings = admConfiguration.BrowsingColumnsSettings;
			IAdmWebUIBrowsingColumnsSettings2 columnsSettings2 = GetColumnsSettings2(admSettings);

			// Writing needs the newer interface, and the error message names the service's DNS
			// host.
			if (columnsSettings2 == null)
			{
				throw new NotSupportedException(
					string.Format(CultureInfo.CurrentCulture,
						Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName));
			}
			else
			{
				// The available columns are overwritten as a whole. Components not listed in the
				// settings keep their current values on the ADSI object.
				columnsSettings2.AvailableColumns = settings.AvailableColumns.ToArray();
				foreach (ComponentListViewColumns componentColumns in settings.ColumnsForComponents)
				{
					IAdmColumnSettings admColumns = Context.AdsiConvert.ToAdmColumnSettings(componentColumns.Columns);
					columnsSettings2.SetSettingsFor(componentColumns.Component, admColumns);
				}
			}

			// The same object is assigned back so that the configuration takes in the changes made
			// through the newer interface.
			admConfiguration.BrowsingColumnsSettings = admSettings;
		}

		private static IAdmWebUIBrowsingColumnsSettings2 GetColumnsSettings2(IAdmWebUIBrowsingColumnsSettings admSettings)
		{
			IAdmWebUIBrowsingColumnsSettings2 columnsSettings2;
			try
			{
				// The as cast yields null rather than throwing, and the ping then checks that the
				// interface really works on the underlying object. Any exception, including one
				// from a null admSettings, is treated as the interface being unavailable.
				columnsSettings2 = admSettings as IAdmWebUIBrowsingColumnsSettings2;
				if (columnsSettings2 != null)
				{
					columnsSettings2.PingIAdmWebUIBrowsingColumnsSettings2();
				}
			}
			catch (Exception)
			{
				columnsSettings2 = null;
			}

			return columnsSettings2;
		}

		/// <summary>
		/// Pairs a column name with its visibility priority for sorting. Comparison uses the
		/// priority only and ignores the name.
		/// </summary>
		private class ColumnWithPriority : IComparable<ColumnWithPriority>
		{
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
				get { return column; }
			}

			private string column;
			private int priority;
		}
	}
}
