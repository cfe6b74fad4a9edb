/*
 * A grid operation link that adds the selected rows to the basket through
 * AddToBasketOperationExecutor, shown with standard icon 0.
 */
namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Controls.GridView;
	using Daldalio.Adaxes.Web.Configuration;

	public class AddToBasketGridViewOperation : LinkGridViewOperation
	{
		#region Implementations of GridViewOperation

		public override void CreateControl(OperationPanel parentPanel)
		{
			if (parentPanel == null)
			{
				throw new ArgumentNullException("parentPanel");
			}
			base.CreateControl(parentPanel);
			parentPanel.IsIconVisible = true;
			parentPanel.IconInfo = new OperationIconInfo(OperationIconType.Standard, 0);
		}

		protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
		{
			return new AddToBasketOperationExecutor();
		}

		#endregion

		#region Overrides of LinkGridViewOperation

		protected override void AdjustUI(GridViewOperationAdjustUIContext context)
		{
			base.AdjustUI(context);

			// This runs after the base adjustment, so a basket component disabled in the web
			// interface configuration hides the link whatever the base decided.
			if (!WebInterfaceSection.ReadOnlyInstance.BasketComponent.Enabled)
			{
				Visible = false;
			}
		}

		#endregion
	}
}
