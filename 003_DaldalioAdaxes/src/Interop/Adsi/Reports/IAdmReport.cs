using System;
using System.DirectoryServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;

using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Utils;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Identifies IAdmReport object.
	/// </summary>
	[
	ComVisible(true),
	Guid("EAE74AFA-9016-42C0-8EFA-6978385EEA09"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReport :
		IAdmTop,
		IADs,
		IAdmReportCategoryQueries,
		IAdmReportPinning
	{
		/// <summary>
		/// Gets or sets report name.
		/// </summary>
		string ReportName {get; set;}

		/// <summary>
		/// Gets report id.
		/// </summary>
		string ReportId {get;}

		/// <summary>
		/// Gets or sets 'Disabled' property of report.
		/// </summary>
		bool Disabled {get; set;}

		/// <summary>
		/// Check whether this report is scheduled for the current user
		/// </summary>
		bool IsScheduledForCurrentUser { get; }

		/// <summary>
		/// Generates report by arguments.
		/// </summary>
		IAdmListItems Generate(IAdmReportArguments argumentsArg);

		/// <summary>
		/// Gets report configuration.
		/// </summary>
		IAdmReportConfiguration GetConfiguration();

		/// <summary>
		/// Sets report configuration.
		/// </summary>
		void SetConfiguration(IAdmReportConfiguration configurationArg);
	}
}
