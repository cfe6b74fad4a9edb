/*
 * Holds the settings for one scheduled report run: the report and its arguments, an optional
 * custom title and column set, document format options, and delivery by email, by a file written
 * to a network path, or both. All values come in once through the constructor and are read back
 * through get-only properties. Nothing here validates, combines or derives them.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Web.Common.Core.ListView;
using Daldalio.Adaxes.Web.Common.Reports;
using Daldalio.Adaxes.Web.Common.Reports.Documents;
using Daldalio.Adaxes.Web.Core.ListView;
namespace Daldalio.Adaxes.Web.Common.ScheduledReports
{
	public class ScheduleReportModel
	{
		private string customReportTitle;

		private ReportArguments reportArguments;

		private bool useCustomColumns;

		private ListViewColumns columns;

		private ReportDocumentOptions documentOptions;

		private bool sendByEmail;

		private bool shareFile;

		private string networkPath;

		private string fileName;

		private ADM_FILEOVERWRITEOPTIONS_ENUM overwriteOptions;

		private bool skipEmptyDelivery;

		public string CustomReportTitle => customReportTitle;

		public ReportArguments ReportArguments => reportArguments;

		public bool UseCustomColumns => useCustomColumns;

		public ListViewColumns Columns => columns;

		public ReportDocumentOptions DocumentOptions => documentOptions;

		public bool SendByEmail => sendByEmail;

		public bool ShareFile => shareFile;

		public string NetworkPath => networkPath;

		public string FileName => fileName;

		public ADM_FILEOVERWRITEOPTIONS_ENUM OverwriteOptions => overwriteOptions;

		public bool SkipEmptyDelivery => skipEmptyDelivery;

		/// <summary>
		/// documentOptions comes last here, although its field and property sit before the delivery
		/// settings, so positional callers must follow this parameter order. Null strings and
		/// objects are stored as given.
		/// </summary>
		public ScheduleReportModel(string customReportTitle, ReportArguments reportArguments, bool useCustomColumns, ListViewColumns columns, bool sendByEmail, bool shareFile, string networkPath, string fileName, ADM_FILEOVERWRITEOPTIONS_ENUM overwriteOptions, bool skipEmptyDelivery, ReportDocumentOptions documentOptions)
		{
			this.customReportTitle = customReportTitle;
			this.reportArguments = reportArguments;
			this.useCustomColumns = useCustomColumns;
			this.columns = columns;
			this.sendByEmail = sendByEmail;
			this.shareFile = shareFile;
			this.networkPath = networkPath;
			this.fileName = fileName;
			this.overwriteOptions = overwriteOptions;
			this.skipEmptyDelivery = skipEmptyDelivery;
			this.documentOptions = documentOptions;
		}
	}
}
