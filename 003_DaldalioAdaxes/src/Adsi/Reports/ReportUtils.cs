/*
 * Turns a report column object into its string identifier: a string is its own identifier, and a
 * custom column gives its ID.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using ReportStrings = Daldalio.Adaxes.Adsi.Resources.ReportStrings;

namespace Daldalio.Adaxes.Adsi.Reports {

	internal static class ReportUtils {

		/// <summary>
		/// Null causes ArgumentNullException. Any type other than string or IAdmReportCustomColumn
		/// causes InvalidOperationException, with the type name in a localized message.
		/// </summary>
		public static string GetColumnStringIdentifier(object column) {
			if (column == null) {
				throw new ArgumentNullException("column");
			}

			string result = column as string;
			if (result != null) {
				// standard column
				return result;
			}

			IAdmReportCustomColumn customColumn = column as IAdmReportCustomColumn;
			if (customColumn != null) {
				// custom column
				return customColumn.ID;
			}

			// invalid column object, throw exception
			throw new InvalidOperationException(
				String.Format(CultureInfo.CurrentCulture, ReportStrings.ErrorInvalidReportColumnIdentifierTemplate, column.GetType()));
		}

	}

}
