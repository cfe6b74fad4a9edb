/*
 * Immutable set of settings for scheduling a report. It holds an optional custom title, the report
 * arguments, a custom-columns flag with its column set, and document options. It also holds
 * delivery choices: email, a shared network file with its name and overwrite behaviour, and
 * whether to skip empty deliveries. The constructor only copies its eleven arguments into readonly
 * fields, with no null or consistency checks. Callers therefore have to keep related values
 * coherent themselves.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;

namespace Daldalio.Adaxes.Web.App.ScheduleReports
{
  public class ScheduleReportModel
  {
    private readonly string customReportTitle;
    private readonly ReportArgumentsDto reportArguments;
    private readonly bool useCustomColumns;
    private readonly ListViewColumnsDto columns;
    private readonly ReportDocumentOptions documentOptions;
    private readonly bool sendByEmail;
    private readonly bool shareFile;
    private readonly string networkPath;
    private readonly string fileName;
    private readonly ADM_FILEOVERWRITEOPTIONS_ENUM overwriteOptions;
    private readonly bool skipEmptyDelivery;

    /// <summary>
    /// The parameter order differs from the field order: documentOptions comes last, after
    /// skipEmptyDelivery. Positional callers must follow this signature, not the field list.
    /// </summary>
    public ScheduleReportModel(string customReportTitle, ReportArgumentsDto reportArguments, bool useCustomColumns, ListViewColumnsDto columns,
      bool sendByEmail, bool shareFile, string networkPath, string fileName, ADM_FILEOVERWRITEOPTIONS_ENUM overwriteOptions,
      bool skipEmptyDelivery, ReportDocumentOptions documentOptions)
    {
      this.customReportTitle = customReportTitle;
      this.reportArguments = reportArguments;
      this.useCustomColumns = useCustomColumns;
      // Columns is stored whatever UseCustomColumns says, and nothing in this type ties the two
      // together.
      this.columns = columns;
      this.sendByEmail = sendByEmail;
      this.shareFile = shareFile;
      // NetworkPath, FileName and OverwriteOptions are stored regardless of ShareFile. This type
      // does not clear them when sharing is off.
      this.networkPath = networkPath;
      this.fileName = fileName;
      this.overwriteOptions = overwriteOptions;
      this.skipEmptyDelivery = skipEmptyDelivery;
      this.documentOptions = documentOptions;
    }

    public string CustomReportTitle
    {
      get { return customReportTitle; }
    }

    public ReportArgumentsDto ReportArguments
    {
      get { return reportArguments; }
    }

    public bool UseCustomColumns
    {
      get { return useCustomColumns; }
    }

    public ListViewColumnsDto Columns
    {
      get { return columns; }
    }

    public ReportDocumentOptions DocumentOptions
    {
      get { return documentOptions; }
    }

    public bool SendByEmail
    {
      get { return sendByEmail; }
    }

    public bool ShareFile
    {
      get { return shareFile; }
    }

    public string NetworkPath
    {
      get { return networkPath; }
    }

    public string FileName
    {
      get { return fileName; }
    }

    public ADM_FILEOVERWRITEOPTIONS_ENUM OverwriteOptions
    {
      get { return overwriteOptions; }
    }

    public bool SkipEmptyDelivery
    {
      get { return skipEmptyDelivery; }
    }
  }
}
