/*
 * Holds a display name and report arguments. Both are set once in the constructor and exposed
 * through read-only properties. Neither value is checked for null.
 */
using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.App.Reports.Controllers
{
  public class ReportPinModel
  {
    private readonly string displayName;
    private readonly ReportArgumentsDto reportArguments;

    public ReportPinModel(string displayName, ReportArgumentsDto reportArguments)
    {
      this.displayName = displayName;
      this.reportArguments = reportArguments;
    }

    public string DisplayName
    {
      get
      {
        return displayName;
      }
    }

    public ReportArgumentsDto ReportArguments
    {
      get
      {
        return reportArguments;
      }
    }
  }
}
