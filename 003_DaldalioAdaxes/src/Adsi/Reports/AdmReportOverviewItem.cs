/*
 * Mutable, COM-visible settings for one entry of a report overview: the report, an optional custom
 * title, an index, an item type, report arguments and related reports. Every member is a plain get
 * and set with no checks.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;

namespace Daldalio.Adaxes.Adsi.Reports {
	[Serializable]
	[ComVisible(true)]
	[Guid("648F68B6-09A3-4C36-A594-FF572D323085")]
	public class AdmReportOverviewItem : IAdmReportOverviewItem {
		#region Private fields
		private IAdmReport report;
		private string customTitle;
		/// <summary>
		/// Starts at Int32.MaxValue, so an item whose index is never set holds the largest possible
		/// value rather than zero.
		/// </summary>
		private int index = Int32.MaxValue;
		private ADM_REPORTOVERVIEWITEMTYPE_ENUM type;
		private IAdmReportArguments reportArguments;
		/// <summary>
		/// No default value; stays null until it is assigned, as do the other reference fields.
		/// </summary>
		private IAdmReport[] relatedReports;
		#endregion

		#region Constructors
		public AdmReportOverviewItem() {

		}
		#endregion

		#region IAdmReportOverview Members

		public IAdmReport Report {
			get {
				return report;
			}
			set {
				report = value;
			}
		}

		public string CustomTitle {
			get {
				return customTitle;
			}
			set {
				customTitle = value;
			}
		}

		public int Index {
			get {
				return index;
			}
			set {
				index = value;
			}
		}

		public ADM_REPORTOVERVIEWITEMTYPE_ENUM Type {
			get {
				return type;
			}
			set {
				type = value;
			}
		}

		public IAdmReportArguments ReportArguments {
			get {
				return reportArguments;
			}
			set {
				reportArguments = value;
			}
		}

		public IAdmReport[] RelatedReports {
			get { return relatedReports; }
			set { relatedReports = value; }
		}

		#endregion
	}
}
