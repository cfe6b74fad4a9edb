/*
 * Two grid row operations that keep their inherited delete and link behaviour but supply
 * basket-specific executors, so the work done on the selected rows depends on the executor each
 * one creates.
 */
using Daldalio.Adaxes.Web.Basket.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.Basket.Controls
{
	public class DeleteBasketObjectOperation : DeleteObjectGridViewOperation
    {
        protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
		{
            return new DeleteBasketObjectOperationExecutor();
		}
	}

	public class RemoveFromBasketOperation : LinkGridViewOperation
	{
		protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
		{
			return new RemoveFromBasketOperationExecutor();
		}
	}
}
