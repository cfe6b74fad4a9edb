/*
 * Picks a list view column adapter for a report's custom columns. The constructor copies each
 * custom column's type from the report's columns into a case-insensitive lookup, and Create later
 * consults it to choose between two caller-supplied factory delegates: distinguished-name columns
 * go to the DN delegate, every other known custom column to the custom-column delegate, and
 * unknown names yield null.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Common.Core.ListView.Columns;

namespace Daldalio.Adaxes.Web.Common.Reports
{
	/// <summary>
	/// Represents a report list view custom column adapter factory.
	/// </summary>
	public class ReportListViewCustomColumnAdapterFactory : ListViewColumnAdapterFactory
	{
		#region Constructors

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public ReportListViewCustomColumnAdapterFactory(
			ReportColumns reportColumns,
			Func<string, ADM_REPORTCUSTOMCOLUMNTYPE_ENUM, ListViewReportCustomColumnAdapter> reportCustomColumnAdapterCreator,
			Func<string, bool, ListViewDNColumnAdapter> dnColumnAdapterCreator)
		{
			if (reportColumns == null)
				throw new ArgumentNullException("reportColumns");
			if (reportCustomColumnAdapterCreator == null)
				throw new ArgumentNullException("reportCustomColumnAdapterCreator");
			if (dnColumnAdapterCreator == null)
				throw new ArgumentNullException("dnColumnAdapterCreator");

			// Keys compare ordinal-ignore-case, so "Title" and "title" hit the same entry; if two
			// keys differ only by case, the first one enumerated keeps its type and the later one
			// is skipped.
			customColumnTypes = new Dictionary<string, ADM_REPORTCUSTOMCOLUMNTYPE_ENUM>(reportColumns.CustomColumns.Count, StringComparer.OrdinalIgnoreCase);
			foreach (KeyValuePair<string, ReportCustomColumn> customColumn in reportColumns.CustomColumns)
			{
				if (!customColumnTypes.ContainsKey(customColumn.Key))
				{
					customColumnTypes.Add(customColumn.Key, customColumn.Value.Type);
				}
			}

			this.reportCustomColumnAdapterCreator = reportCustomColumnAdapterCreator;
			this.dnColumnAdapterCreator = dnColumnAdapterCreator;
		}

		#endregion

		#region Methods

		public override IListViewColumnAdapter Create(string columnName)
		{
			ADM_REPORTCUSTOMCOLUMNTYPE_ENUM type;
			if (!customColumnTypes.TryGetValue(columnName, out type))
			{
				// Null means the name is not one of this report's custom columns.
				return null;
			}

			// Columns of the DN type get the DN adapter with false as its flag; their column type
			// is not passed on.
			if (type == ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_RCCT_DISTINGUISHEDNAME)
				return dnColumnAdapterCreator(columnName, false);

			return reportCustomColumnAdapterCreator.Invoke(columnName, type);
		}

		#endregion Methods

		#region Private Fields

		private Dictionary<string, ADM_REPORTCUSTOMCOLUMNTYPE_ENUM> customColumnTypes;
		private Func<string, ADM_REPORTCUSTOMCOLUMNTYPE_ENUM, ListViewReportCustomColumnAdapter> reportCustomColumnAdapterCreator;
		private Func<string, bool, ListViewDNColumnAdapter> dnColumnAdapterCreator;
		#endregion Private Fields
	}
}
