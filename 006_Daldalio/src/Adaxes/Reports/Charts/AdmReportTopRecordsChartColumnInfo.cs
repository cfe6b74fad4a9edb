using System;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.Reports.Charts
{
	/// <summary>
	/// Administrative report "Top Records" chart column info.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( true )]
	public class AdmReportTopRecordsChartColumnInfo :
		AdmMarshalByRefObject,
		Interop.Adsi.Reports.IAdmReportTopRecordsChartColumnInfo
	{
		#region IAdmReportTopRecordsChartColumnInfo

		/// <summary>
		/// Column.
		/// </summary>
		public object Column
		{
			get { return column; }
			set { column = value; }
		}

		/// <summary>
		/// Custom display name of column.
		/// </summary>
		public string CustomDisplayName
		{
			get { return displayName; }
			set { displayName = value; }
		}

		#endregion IAdmReportTopRecordsChartColumnInfo

		// DATA

		#region Data

		private object column;
		/// <summary>
		/// The display name starts empty, not null, so Serialize always has a string to write as an
		/// attribute.
		/// </summary>
		private string displayName = String.Empty;

		#endregion Data
	}
}
