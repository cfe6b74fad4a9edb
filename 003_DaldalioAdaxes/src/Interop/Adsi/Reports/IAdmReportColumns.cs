using System;

using Daldalio.Adaxes.Adsi;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Identifies report columns.
	/// </summary>
	[
	ComVisible(true),
	Guid( "9E4C9DDB-D87D-4680-BBC9-035C5C4074D7" ),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportColumns
	{
		/// <summary>
		/// Gets or sets report columns.
		/// </summary>
		object[] Columns { get;set; }

		/// <summary>
		/// Gets or sets 'EnableSorting' property of report.
		/// </summary>
		bool EnableSorting { get;set; }

		/// <summary>
		/// Gets or sets 'SortBy' column of report.
		/// </summary>
		object SortBy { get;set; }

		/// <summary>
		/// Gets or sets 'SortDescending' property of report.
		/// </summary>
		bool SortDescending { get;set; }

		/// <summary>
		/// Gets or sets 'EnableGrouping' property of report.
		/// </summary>
		bool EnableGrouping { get;set; }

		/// <summary>
		/// Gets or sets 'GroupBy' column of report.
		/// </summary>
		object GroupBy { get;set; }

		/// <summary>
		/// Gets or sets 'RestrictAvailableColumns' property of report.
		/// </summary>
		bool RestrictAvailableColumns { get;set; }

		/// <summary>
		/// Gets or sets an array of allowed columns for report columns control.
		/// </summary>
		object[] AllowedColumns { get;set; }

		/// <summary>
		/// Gets or sets report custom columns.
		/// </summary>
		IAdmReportCustomColumn[] CustomColumns { get;set; }

		/// <summary>
		/// Creates a custom report column.
		/// </summary>
		IAdmReportCustomColumn CreateCustomColumn();

		/// <summary>
		/// Gets a standard or a custom AD properties as a object.
		/// </summary>
		/// <param name="identifierArg">Column name or id.</param>
		/// <returns>Column object.</returns>
		object GetColumnByIdentifier(string identifierArg);
	}
}
