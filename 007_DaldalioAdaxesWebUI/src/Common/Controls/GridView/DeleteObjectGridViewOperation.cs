/*
 * A grid operation link that deletes the selected objects through DeleteObjectOperationExecutor,
 * shown with standard icon 1 and hidden when none of the objects can be deleted.
 */
namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Controls.GridView;
	using global::Resources;

	public class DeleteObjectGridViewOperation : LinkGridViewOperation
	{
		public DeleteObjectGridViewOperation()
		{
			// Setting a message here means the base class passes it to the client script as
			// confirmationMessage unless a caller clears it.
			ConfirmationMessage = CommonStrings.ConfirmDeleteObjects;
		}

		#region Implementations of GridViewOperation

		public override void CreateControl(OperationPanel parentPanel)
		{
			if (parentPanel == null)
			{
				throw new ArgumentNullException("parentPanel");
			}
			base.CreateControl(parentPanel);
			parentPanel.IsIconVisible = true;
			parentPanel.IconInfo = new OperationIconInfo(OperationIconType.Standard, 1);
		}

		protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
		{
			return new DeleteObjectOperationExecutor();
		}

		#endregion

		#region Overrides of LinkGridViewOperation

		protected override void AdjustUI(GridViewOperationAdjustUIContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			base.AdjustUI(context);
			if (!context.CanAnyObjectBeDeleted())
			{
				Visible = false;
			}
		}

		#endregion
	}
}
