/*
 * Holds the browsing grid column configuration, which is read from and written to XML and
 * converted to and from the DTO the web interface uses. The XML-facing properties fill two pieces
 * of shared state: a case-insensitive set of column names the user may choose from, and a map from
 * grid component to its column settings. The legacy column array is a third source. ToDto uses it
 * only when no available columns are set. ToDto and ToDtoLegacy walk every GridViewComponent value
 * except Unspecified, Properties and SecurityGridView, and produce one entry each. The tag hash
 * comes from the serialized text after deserialization.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Browsing
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Xml.Serialization;

	using Daldalio.Adaxes.Utils.ColumnValues;
	using Daldalio.Adaxes.Management.WebInterface.Common;
	using Daldalio.Adaxes.Interop.Adsi.Utils;
	using Daldalio.Adaxes.Utils;

	using Models = Models.WebApp.WebInterfaceConfiguration.Browsing;
	using Common = Models.Common;
	using BrowsingColumnsSettingsDto = Models.WebApp.WebInterfaceConfiguration.Browsing.BrowsingColumnsSettingsDto;
	using ComponentColumnsDto = Models.WebApp.WebInterfaceConfiguration.Browsing.ComponentColumnsDto;
	using GridViewComponent = Models.WebApp.WebInterfaceConfiguration.Common.GridViewComponent;

	/// <summary>
	/// Specifies gridview columns for supported browsing components.
	/// </summary>
	/// <remarks>
	/// Column settings may be set for a specific browsing component in order to customize
	/// columns in that component.
	/// </remarks>
	[XmlRoot("browsingColumnsSettings", Namespace = "http://daldalio.com/adaxes")]
	public class BrowsingColumnsSettings : ConfigurationSettingsContainer
	{
		/// <summary>
		/// Backing array for both Columns and ColumnsInternal. It can be null after deserialization
		/// or assignment, and the Columns getter turns that into an empty array.
		/// </summary>
		private GridViewColumnSettings[] columns;

		/// <summary>
		/// Case-insensitive, so "Name" and "name" are stored once, and the first spelling added is
		/// kept.
		/// </summary>
		private readonly HashSet<string> availableColumns =
			new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// At most one settings object per component. Values are copies made in SetSettingsFor or
		/// taken from deserialized holders.
		/// </summary>
		private readonly Dictionary<GridViewComponent, AdmColumnSettings>
			componentColumnSettings = new Dictionary<GridViewComponent, AdmColumnSettings>();

		/// <summary>
		/// Stays 0 until AfterDeserialization runs. FromDto and SetSettingsFor do not change it.
		/// </summary>
		private int tagHash;

		public BrowsingColumnsSettings()
		{
		}

		/// <summary>
		/// Gets or sets the custom column settings which serve as a base for the settings
		/// of particular browsing pages.
		/// </summary>
		[XmlIgnore]
		public GridViewColumnSettings[] Columns
		{
			// Caches an empty array so callers such as ToDtoLegacy can enumerate without a null
			// check.
			get {return columns ?? (columns = Array.Empty<GridViewColumnSettings>());}
			set
			{
				// Drops null entries. A null value leaves the field null, which the getter later
				// reads as empty.
				columns = value?.Where(item => item != null).ToArray();
			}
		}

		/// <summary>
		/// Collection of all the columns to be available to the user on the
		/// Settings page for configuring browsing columns.
		/// </summary>
		[XmlArray("availableColumns", Namespace = "http://daldalio.com/adaxes")]
		[XmlArrayItem("add", Namespace = "http://daldalio.com/adaxes")]
		public string[] AvailableColumns
		{
			// Returns a new array, so changing it does not touch the stored set.
			get {return availableColumns.ToArray();}
			set
			{
				// Any assignment replaces the whole set. A null or empty value leaves it empty,
				// which makes ToDto take the legacy path.
				availableColumns.Clear();
				if (!value.IsNullOrEmpty())
				{
					availableColumns.UnionWith(value);
				}
			}
		}

		#region Serialization/deserialization

		/// <summary>
		/// Exposes the raw field to XmlSerializer with no null filtering. When the field is null,
		/// no "columns" element is written.
		/// </summary>
		[XmlElement("columns", Namespace = "http://daldalio.com/adaxes")]
		public GridViewColumnSettings[] ColumnsInternal
		{
			get {return columns;}
			set {columns = value;}
		}

		[XmlArray("componentSettings", Namespace = "http://daldalio.com/adaxes")]
		[XmlArrayItem("add", Namespace = "http://daldalio.com/adaxes")]
		public ComponentColumnSettingsHolder[] ComponentSettingsInternal
		{
			get
			{
				// Flattens the map into holders, storing the component as its integer value.
				var result =
					new ComponentColumnSettingsHolder[componentColumnSettings.Count];

				var i = 0;
				foreach (var setting in componentColumnSettings)
				{
					result[i] = new ComponentColumnSettingsHolder((int)setting.Key,
						setting.Value);

					++i;
				}

				return result;
			}
			set
			{
				// Replaces the whole map. Null holders and holders without settings are skipped,
				// and if a component repeats, only its first holder is kept.
				componentColumnSettings.Clear();

				if (value != null)
				{
					foreach (var holder in value)
					{
						if (holder != null && holder.Settings != null)
						{
							var component = (GridViewComponent)holder.Component;

							if (!componentColumnSettings.ContainsKey(component))
							{
								componentColumnSettings.Add(component, holder.Settings);
							}
						}
					}
				}
			}
		}

		#endregion Serialization/deserialization

		#region Legacy support methods

		/// <summary>
		/// Copies the available columns and the component settings to the <see cref="Columns" /> property
		/// in the legacy form.
		/// </summary>
		public void CopySettingsToLegacyParameters()
		{
			// Rebuilds the legacy array: one entry per available column, each carrying a
			// visibility customization for every component that lists it. The column's index in
			// that component's list becomes its priority. For example, a component listing
			// ["name","mail"] gives name (component, 0) and mail (component, 1). Column names not
			// in the available set are ignored. The local dictionary shadows the field until the
			// final assignment.
			var columns =
				new Dictionary<String, GridViewColumnSettings>(StringComparer.OrdinalIgnoreCase);

			foreach (String columnName in availableColumns)
			{
				columns.Add(columnName, new GridViewColumnSettings(columnName));
			}
			foreach (var componentSettings in componentColumnSettings)
			{
				if (componentSettings.Value.Columns != null 
					&& componentSettings.Value.Columns.Length > 0)
				{
					for (int i = 0; i < componentSettings.Value.Columns.Length; i++)
					{
						String columnName = componentSettings.Value.Columns[i];
						GridViewColumnSettings currentColumn;
						if (columnName != null
							&& columns.TryGetValue(columnName, out currentColumn))
						{
							// Copies the existing customizations and appends the new one, because
							// arrays cannot grow in place.
							var visibilityCustomization =
								new List<GridViewColumnVisibilityCustomization>(
								currentColumn.DefaultVisibilityCustomizations)
							{
								new GridViewColumnVisibilityCustomization(
									componentSettings.Key, i)
							};

							currentColumn.DefaultVisibilityCustomizations =
								visibilityCustomization.ToArray();
						}
					}
				}
			}

			// Replaces any previous legacy columns, so entries that are not available columns are
			// dropped.
			this.columns = columns.Values.ToArray();
		}

		#endregion Legacy support methods

		/// <summary>
		/// Creates a DTO containing all the information about column settings
		/// held by this object.
		/// </summary>
		public BrowsingColumnsSettingsDto ToDto()
		{
			var availableColumnNames = AvailableColumns;

			// An empty available set means only legacy data exists, so the result is derived from
			// Columns instead.
			if (availableColumnNames.IsNullOrEmpty())
			{
				return ToDtoLegacy();
			}

			string[] availableColumns;
			// Guarantees that "name" can be chosen. When it is missing, it is appended after the
			// stored names rather than placed first.
			if (!availableColumnNames.Any(col => StringComparer.OrdinalIgnoreCase.Equals(col, "name")))
			{
				var availableColumnsList = new List<string>(availableColumnNames) {"name"};
				availableColumns = availableColumnsList.ToArray();
			}
			else
			{
				availableColumns = availableColumnNames;
			}

			var componentColumns = new List<ComponentColumnsDto>();

			var componentValues = (GridViewComponent[]) Enum.GetValues(typeof(GridViewComponent));
			foreach (var component in componentValues)
			{
				// Each excluded component gets no entry. Every other component gets exactly one.
				switch (component)
				{
					case GridViewComponent.Unspecified:
					case GridViewComponent.Properties:
					case GridViewComponent.SecurityGridView:
						break;
					default:
						Common.ColumnsDto columnsDto;

						// Components without stored settings get the default columns name and
						// description, with no sort.
						var settings = GetSettingsFor(component);
						if (settings == null)
						{
							columnsDto = new Common.ColumnsDto(new[] {"name", "description"},
								null, null);
						}
						else
						{
							// The cast holds because GetSettingsFor always returns a new
							// AdmColumnSettings.
							columnsDto = ((AdmColumnSettings) settings).ToDto();
						}

						var compColumnsDto = new ComponentColumnsDto
						{
							Component = component,
							Columns = columnsDto,
						};
						componentColumns.Add(compColumnsDto);
						break;
				}
			}

			return new BrowsingColumnsSettingsDto
			{
				AvailableColumns = availableColumns,
				ComponentColumns = componentColumns.ToArray(),
				TagHash = GetTagHash(),
			};
		}

		private BrowsingColumnsSettingsDto ToDtoLegacy()
		{
			// The legacy output always offers "name" and "adm-VirtualColumnType" ahead of the
			// legacy column names.
			var availableColumns = new List<string> {"name", "adm-VirtualColumnType"};
			var legacyColumns = Columns;

			// Groups legacy visibility customizations by component, keeping each column's priority
			// so the lists can be ordered later.
			var componentColumnsUnsorted =
				new Dictionary<GridViewComponent, List<ColumnWithPriority>>();
			foreach (var legacyColumn in legacyColumns)
			{
				availableColumns.Add(legacyColumn.ColumnName);

				var visibilityCustomizations = legacyColumn.DefaultVisibilityCustomizations;
				if (!visibilityCustomizations.IsNullOrEmpty())
				{
					foreach (var customization in visibilityCustomizations)
					{
						List<ColumnWithPriority> columnsWithPriority;
						if (!componentColumnsUnsorted.TryGetValue(
							customization.GridViewComponent, out columnsWithPriority))
						{
							columnsWithPriority = new List<ColumnWithPriority>();
							componentColumnsUnsorted.Add(customization.GridViewComponent,
								columnsWithPriority);
						}

						columnsWithPriority.Add(
							new ColumnWithPriority(legacyColumn.ColumnName, customization.Priority));
					}
				}
			}

			var componentColumns = new List<ComponentColumnsDto>();

			var componentValues = (GridViewComponent[]) Enum.GetValues(typeof(GridViewComponent));
			foreach (var component in componentValues)
			{
				switch (component)
				{
					case GridViewComponent.Unspecified:
					case GridViewComponent.Properties:
					case GridViewComponent.SecurityGridView:
						break;
					default:
						if (!componentColumnsUnsorted.TryGetValue(
							component, out List<ColumnWithPriority> componentColumnsUnsortedList))
						{
							var columnsDto = new Common.ColumnsDto(
								new[] {"name", "description"},
								null,
								null);

							componentColumns.Add(new ComponentColumnsDto {
								Component = component,
								Columns = columnsDto,
							});
						}
						else
						{
							var list = componentColumnsUnsortedList;
							// Sorts ascending by priority only. For example, mail (2) and cn (1)
							// become cn, mail.
							list.Sort();

							var nameColumnFound = false;
							var columnsList = new List<string>(list.Count + 1);
							foreach (var column in list)
							{
								columnsList.Add(column.Column);
								if (StringComparer.OrdinalIgnoreCase.Equals(column.Column, "name"))
								{
									nameColumnFound = true;
								}
							}
							// "name" is placed first when no customization includes it. For
							// example, cn, mail becomes name, cn, mail.
							if (!nameColumnFound)
							{
								columnsList.Insert(0, "name");
							}

							// Only these four components get a default ascending sort. All others
							// have a null sort.
							Common.SortByDto sortBy = null;
							if (component == GridViewComponent.BrowseQuery
								|| component == GridViewComponent.BrowseQueryToAdmChange
								|| component == GridViewComponent.SearchDefinedCondition)
							{
								sortBy = new Common.SortByDto("name", Common.SortDirection.Asc);
							}
							else if (component == GridViewComponent.BrowseAuditReports)
							{
								sortBy = new Common.SortByDto(
									"adm-VirtualColumnType", Common.SortDirection.Asc);
							}

							var columnsDto = new Common.ColumnsDto(
								columnsList.ToArray(),
								sortBy,
								null);

							componentColumns.Add(new ComponentColumnsDto
							{
								Component = component,
								Columns = columnsDto,
							});
						}
						break;
				}
			}

			return new BrowsingColumnsSettingsDto
			{
				AvailableColumns = availableColumns.ToArray(),
				ComponentColumns = componentColumns.ToArray(),
				TagHash = GetTagHash(),
			};
		}

		/// <summary>
		/// Pairs a column name with its legacy priority. Ordering compares priority alone, so the
		/// name plays no part in sorting.
		/// </summary>
		private class ColumnWithPriority : IComparable<ColumnWithPriority>
		{
			public ColumnWithPriority(string column, int priority)
			{
				this.column = column;
				this.priority = priority;
			}

			private readonly string column;
			private readonly int priority;

			public int CompareTo(ColumnWithPriority other)
			{
				return priority.CompareTo(other.priority);
			}

			public string Column => column;
		}

		/// <summary>
		/// Populates this object with the data from the specified DTO object.
		/// </summary>
		public void FromDto(BrowsingColumnsSettingsDto dto)
		{
			// Leaves the available columns unchanged when the DTO omits them.
			if (dto.AvailableColumns != null)
			{
				AvailableColumns = dto.AvailableColumns.ToArray();
			}
			// Sets or replaces settings for each component listed in the DTO. Components that are
			// not listed keep their current settings. An entry for Unspecified makes
			// SetSettingsFor throw.
			if (dto.ComponentColumns != null)
			{
				foreach (var compCols in dto.ComponentColumns)
				{
					var compSettings = new AdmColumnSettings();
					compSettings.FromDto(compCols.Columns);
					SetSettingsFor(compCols.Component, compSettings);
				}
			}
		}

		/// <summary>
		/// Returns the settings instance for the specified browsing component.
		/// </summary>
		/// <remarks>
		/// If the component does not have any settings in this object, the method returns null.
		/// </remarks>
		/// <param name="componentArg">
		/// Browsing component.
		/// </param>
		/// <returns>
		/// Column settings for the specified browsing component or null.
		/// </returns>
		public IAdmColumnSettings GetSettingsFor(GridViewComponent componentArg)
		{
			// Returns a copy, so a caller changing the result cannot alter the stored map.
			if (!componentColumnSettings.TryGetValue(componentArg, out AdmColumnSettings result))
			{
				return null;
			}

			// returns an independent copy
			return new AdmColumnSettings(result);
		}

		/// <summary>
		/// Sets the settings instance for the specified browsing component.
		/// </summary>
		/// <remarks>
		/// Caller should not modify either the specified settings or the returned object after the call.
		/// </remarks>
		/// <param name="componentArg">
		/// Browsing component.
		/// </param>
		/// <param name="settingsArg">
		/// Column settings that the browsing component should use.
		/// </param>
		public void SetSettingsFor(GridViewComponent componentArg, IAdmColumnSettings settingsArg)
		{
			// Unspecified is rejected because it is not a real component.
			if (componentArg == GridViewComponent.Unspecified)
			{
				throw new ArgumentOutOfRangeException("componentArg");
			}

			// Passing null removes the component's settings, so GetSettingsFor returns null and
			// ToDto falls back to the defaults.
			if (settingsArg == null)
			{
				componentColumnSettings.Remove(componentArg);
			}
			else
			{
				// Stores a copy, so later changes to settingsArg do not reach the stored map.
				componentColumnSettings[componentArg] = new AdmColumnSettings(settingsArg);
			}
		}

		/// <summary>
		/// Evaluates an opaque int value of the settings for the browsing columns, which can be used to detect changes.
		/// </summary>
		public int GetTagHash()
		{
			// Reflects the serialized text last read, not later in-memory changes.
			return tagHash;
		}

		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			// Base processing runs first, then the FNV-32 hash of the raw serialized value becomes
			// the tag.
			base.AfterDeserialization(context);
			tagHash = Fnv32.GetHash(context.SerializedValue);
		}
	}
}
