/*
 * Builds list view column adapters for the custom columns of a report. The constructor copies each
 * custom column's type from the report configuration into a case-insensitive lookup. Create
 * consults only that lookup: a name that is not a custom column yields null, a column of the AD
 * object type gets a DN column adapter, and every other type gets a report custom column adapter
 * told its type. Both adapters come from factory delegates supplied at construction, so this class
 * never constructs them directly.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using ADM_REPORTCUSTOMCOLUMNTYPE_ENUM = Daldalio.Adaxes.Interop.Adsi.Reports.ADM_REPORTCUSTOMCOLUMNTYPE_ENUM;

namespace Daldalio.Adaxes.Web.App.Reports {
	/// <summary>
	/// Creates list view column adapters for report custom columns.
	/// </summary>
	[ServiceRegistration]
	public class ReportListViewCustomColumnAdapterFactory : ListViewColumnAdapterFactory {
		/// <summary>
		/// Defines custom columns types.
		/// </summary>
		private readonly Dictionary<string, ADM_REPORTCUSTOMCOLUMNTYPE_ENUM> customColumnTypes;

		/// <summary>
		/// Create instance of <see cref="ListViewReportCustomColumnAdapter" />.
		/// </summary>
		private readonly Func<string, ADM_REPORTCUSTOMCOLUMNTYPE_ENUM, ListViewReportCustomColumnAdapter>
			reportCustomColumnAdapterCreator;

		/// <summary>
		/// Create instance of <see cref="ListViewDNColumnAdapter" />.
		/// </summary>
		private readonly Func<string, bool, ListViewDNColumnAdapter> dnColumnAdapterCreator;

		/// <summary>
		/// Constructor of <see cref="ReportListViewCustomColumnAdapterFactory" />.
		/// </summary>
		/// <param name="reportColumns">Report columns.</param>
		/// <param name="reportCustomColumnAdapterCreator">Create instance of <see cref="ListViewReportCustomColumnAdapter" />.</param>
		/// <param name="dnColumnAdapterCreator">Create instance of <see cref="ListViewDNColumnAdapter" />.</param>
		public ReportListViewCustomColumnAdapterFactory(
			ReportColumns reportColumns,
			Func<string, ADM_REPORTCUSTOMCOLUMNTYPE_ENUM, ListViewReportCustomColumnAdapter> reportCustomColumnAdapterCreator,
			Func<string, bool, ListViewDNColumnAdapter> dnColumnAdapterCreator
		) {
			// All three arguments are checked up front, so a missing dependency fails at
			// construction rather than on the first Create call.
			if (reportColumns == null) {
				throw new ArgumentNullException(nameof(reportColumns));
			}

			if (reportCustomColumnAdapterCreator == null) {
				throw new ArgumentNullException(nameof(reportCustomColumnAdapterCreator));
			}

			if (dnColumnAdapterCreator == null) {
				throw new ArgumentNullException(nameof(dnColumnAdapterCreator));
			}

			// Names are compared ignoring case, so "Manager" and "manager" resolve to the same
			// entry; the capacity is sized to the number of custom columns.
			customColumnTypes =
				new Dictionary<string, ADM_REPORTCUSTOMCOLUMNTYPE_ENUM>(
					reportColumns.CustomColumns.Count,
					StringComparer.OrdinalIgnoreCase
				);
			foreach (var customColumn in reportColumns.CustomColumns) {
				// Under the case-insensitive comparer, keys differing only in case collide; the
				// first one seen is kept instead of Add throwing on the duplicate.
				if (!customColumnTypes.ContainsKey(customColumn.Key)) {
					customColumnTypes.Add(customColumn.Key, customColumn.Value.Type);
				}
			}

			this.reportCustomColumnAdapterCreator = reportCustomColumnAdapterCreator;
			this.dnColumnAdapterCreator = dnColumnAdapterCreator;
		}

		/// <inheritdoc />
		public override IListViewColumnAdapter Create(string columnName) {
			// Null tells the caller that this name is not one of the report's custom columns.
			if (!customColumnTypes.TryGetValue(columnName, out var customColumnType)) {
				return null;
			}

			// Columns holding directory objects are rendered through the DN adapter; the second
			// argument passed is false.
			if (customColumnType == ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_ADOBJECT) {
				return dnColumnAdapterCreator(columnName, false);
			}

			// All remaining types pass their type along, so a single adapter class can serve each
			// of them.
			return reportCustomColumnAdapterCreator(columnName, customColumnType);
		}
	}
}
