/*
 * Link-style grid operation that runs a PrintObjectOperationExecutor for the selected rows.
 */
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
  public class PrintObjectGridViewOperation : LinkGridViewOperation
  {
    protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
    {
      return new PrintObjectOperationExecutor();
    }
  }
}
