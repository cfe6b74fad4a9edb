/*
 * List view data provider parameters tagged "Report". They add a settable generation identifier
 * that defaults to Guid.Empty.
 */
using System;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;

namespace Daldalio.Adaxes.Web.App.Reports
{
  public class ReportListViewDataProviderParams : ListViewDataProviderParams
  {
    public const string TypeName = "Report";

    private Guid generationId;

    public Guid GenerationId
    {
      get { return generationId; }
      set { generationId = value; }
    }
  }
}
