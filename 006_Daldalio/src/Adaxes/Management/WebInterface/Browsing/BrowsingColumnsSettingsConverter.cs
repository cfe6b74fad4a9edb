/*
 * Converts an array of legacy grid column settings into the browsing columns DTO. Each legacy
 * column's visibility customizations are grouped by component and ordered by priority, with "name"
 * added first when it is missing. Every GridViewComponent except Unspecified, Properties and
 * SecurityGridView gets an entry, and the result carries no tag hash.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Browsing
{
	using System;
	using System.Collections.Generic;

	using Daldalio.Adaxes.Utils;

	using BrowsingColumnsSettingsDto = Models.WebApp.WebInterfaceConfiguration.Browsing.BrowsingColumnsSettingsDto;
	using ColumnsDto = Models.Common.ColumnsDto;
	using ComponentColumnsDto = Models.WebApp.WebInterfaceConfiguration.Browsing.ComponentColumnsDto;
	using GridViewComponent = Models.WebApp.WebInterfaceConfiguration.Common.GridViewComponent;
	using SortByDto = Models.Common.SortByDto;
	using SortDirection = Models.Common.SortDirection;

	/// <summary>
	/// Defines methods for converting settings from one model to another.
	/// </summary>
	public static class BrowsingColumnsSettingsConverter
	{
		/// <summary>
		/// Converts the legacy settings to the new model.
		/// </summary>
		/// <remarks>
		/// If the legacy settings are null, the method throws
		/// an <see cref="ArgumentNullException"/>.
		/// </remarks>
		/// <param name="legacyColumnSettings">
		/// Legacy settings.
		/// </param>
		/// <returns>
		/// Browsing columns DTO.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// One of the mandatory parameters is null.
		/// </exception>
		public static BrowsingColumnsSettingsDto ConvertFromLegacy(
			GridViewColumnSettings[] legacyColumnSettings)
		{
			// A null array throws, while an empty array produces "name"-only defaults for every
			// component.
			if (legacyColumnSettings is null)
			{
				throw new ArgumentNullException("legacyColumnSettings");
			}

			// Only "name" starts the list, followed by each legacy column name in input order.
			// Duplicate names are not removed.
			var availableColumns = new List<string>
			{
				"name",
			};

			// Maps each component to the (column, priority) pairs collected from every legacy
			// column's customizations.
			var componentColumnsUnsorted =
				new Dictionary<GridViewComponent, List<ColumnWithPriority>>();

			foreach (var legacyColumn in legacyColumnSettings)
			{
				availableColumns.Add(legacyColumn.ColumnName);

				var visibilityCustomizations = legacyColumn.DefaultVisibilityCustomizations;
				// Columns with no customizations still appear in the available list but in no
				// component.
				if (visibilityCustomizations != null && visibilityCustomizations.Length != 0)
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
						List<ColumnWithPriority> componentColumnsUnsortedList;
						// A component that no legacy column targets gets a single "name" column
						// and no sort.
						if (!componentColumnsUnsorted.TryGetValue(
							component, out componentColumnsUnsortedList))
						{
							componentColumns.Add(new ComponentColumnsDto {
								Component = component,
								Columns = new ColumnsDto(new[] {"name"}, null, null),
							});
						}
						else
						{
							var list = componentColumnsUnsortedList;
							// Sorts ascending by priority. For example, title (5), mail (0) and
							// name (3) become mail, name, title, and because "name" is present no
							// extra column is inserted.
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
							// When no customization lists "name", it is inserted at position 0.
							// For example, mail, title becomes name, mail, title.
							if (!nameColumnFound)
							{
								columnsList.Insert(0, "name");
							}

							// BrowseQuery, BrowseQueryToAdmChange and SearchDefinedCondition sort
							// ascending by name, and BrowseAuditReports sorts ascending by
							// adm-VirtualColumnType. Every other component gets a null sort.
							SortByDto sortBy = null;
							if (component == GridViewComponent.BrowseQuery
								|| component == GridViewComponent.BrowseQueryToAdmChange
								|| component == GridViewComponent.SearchDefinedCondition)
							{
								sortBy = new SortByDto("name", SortDirection.Asc);
							}
							else if (component == GridViewComponent.BrowseAuditReports)
							{
								sortBy = new SortByDto(
									"adm-VirtualColumnType", SortDirection.Asc);
							}

							componentColumns.Add(new ComponentColumnsDto {
								Component = component,
								Columns = new ColumnsDto(
									columnsList.ToArray(),
									sortBy,
									null),
							});
						}
						break;
				}
			}

			return new BrowsingColumnsSettingsDto {
				AvailableColumns = availableColumns.ToArray(),
				ComponentColumns = componentColumns.ToArray(),
			};
		}

		/// <summary>
		/// Sort key for the legacy lists. Comparison uses the priority only.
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
				// Comparing against null throws instead of ordering null first.
				if (other == null)
				{
					throw new ArgumentNullException("other");
				}

				return priority.CompareTo(other.priority);
			}

			public string Column => column;
		}
	}
}
