/*
 * Parameter type whose presence makes ScheduledReportsListViewDataProviderFactory build the
 * scheduled reports list.
 */
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;

namespace Daldalio.Adaxes.Web.App.Reports
{
  public class ScheduledReportsListViewDataProviderParams : ListViewDataProviderParams
  {
    public const string TypeName = "ScheduledReports";
  }
}
