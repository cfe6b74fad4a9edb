/*
 * Bundles a report generation result with the report columns, as the parameters for creating a
 * report list view data provider. Both values are stored in readonly fields and cannot be replaced
 * once the object exists.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

namespace Daldalio.Adaxes.Web.App.Reports
{
  public class CreateReportListViewDataProviderParams
  {
    private readonly IGenerateReportResult generateReportResult;
    private readonly ReportColumns reportColumns;

    public CreateReportListViewDataProviderParams(IGenerateReportResult generateReportResult, ReportColumns reportColumns)
    {
      // Both checks run before any field is assigned, so if either throws, no instance is created.
      ExceptionHelper.ThrowIfNull(generateReportResult, "generateReportResult");
      ExceptionHelper.ThrowIfNull(reportColumns, "reportColumns");

      this.generateReportResult = generateReportResult;
      this.reportColumns = reportColumns;
    }

    public IGenerateReportResult GenerateReportResult
    {
      get
      {
        return generateReportResult;
      }
    }

    public ReportColumns ReportColumns
    {
      get
      {
        return reportColumns;
      }
    }
  }
}
