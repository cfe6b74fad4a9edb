using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
  /// <summary>
  /// List action that sends mail to the selected objects.
  /// </summary>
  public class SendMailGridViewOperation : LinkGridViewOperation
  {
    protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
    {
      return new SendMailOperationExecutor();
    }
  }
}
