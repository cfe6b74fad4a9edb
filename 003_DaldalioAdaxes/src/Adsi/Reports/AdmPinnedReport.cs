/*
 * Serializable, COM-visible record of a pinned report. It holds a display name, the report and its
 * arguments, plus an object GUID and a creation time that only code in this assembly can set.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.Reports {
	[Serializable]
	[ComVisible(true)]
	[Guid("4812F60C-112C-4F31-85A5-AAF3B132AE01")]
	public class AdmPinnedReport : IAdmPinnedReport {

		#region private fields

		private string displayName;
		private IAdmReport report;
		private IAdmReportArguments reportArguments;

		private byte[] objectGuid;
		private DateTime whenCreated;

		#endregion

		#region constructor

		public AdmPinnedReport() {
			// actually, need to assign these values on a client, before reading
			// the report and while it's not sent to a server
			objectGuid = System.Guid.Empty.ToByteArray();
			// Local clock time, not UTC, taken when the object is constructed. Deserialized
			// instances carry the stored value instead.
			whenCreated = DateTime.Now;
		}

		#endregion


		#region IAdmPinnedReport members

		public string DisplayName {
			get {
				return displayName;
			}
			set {
				displayName = value;
			}
		}

		public IAdmReport Report {
			get {
				return report;
			}
			set {
				report = value;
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

		/// <summary>
		/// The stored array is returned, so callers can change its bytes even though the setter is
		/// internal.
		/// </summary>
		public byte[] ObjectGuid {
			get { return objectGuid; }
			internal set { objectGuid = value; }
		}

		public DateTime WhenCreated {
			get { return whenCreated; }
			internal set { whenCreated = value; }
		}

		#endregion
	}

}
