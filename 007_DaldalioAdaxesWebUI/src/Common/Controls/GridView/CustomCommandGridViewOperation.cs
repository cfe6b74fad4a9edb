/*
 * A grid operation link for one custom command. Init copies the command's name, confirmation and
 * description into Title, ConfirmationMessage and ToolTip and keeps the CustomCommandInfo, which
 * CreateControl, AdjustUI and CreateExecutor then use. Init has to run before CreateControl, which
 * reads that info without a null check.
 */
namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	using System;
	using System.Linq;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Controls.GridView;

	public class CustomCommandGridViewOperation : LinkGridViewOperation
	{
		private CustomCommandInfo customCommandInfo;

		#region Implementations of GridViewOperation

		public override void CreateControl(OperationPanel parentPanel)
		{
			if (parentPanel == null)
			{
				throw new ArgumentNullException("parentPanel");
			}

			base.CreateControl(parentPanel);

			// A custom icon appears only when the command defines an icon index.
			if (this.customCommandInfo.IconIndex != null)
			{
				parentPanel.IsIconVisible = true;
				parentPanel.IconInfo =
					new OperationIconInfo(OperationIconType.Custom,
						this.customCommandInfo.IconIndex.Value);
			}
		}

		#endregion

		#region Overrides of GridViewSelectedRowOperation

		protected override void AdjustUI(GridViewOperationAdjustUIContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			base.AdjustUI(context);
			if (this.customCommandInfo == null)
			{
				return;
			}

			// The link stays visible only if the grid holds at least one fetched object of one of
			// the command's object types and the command can be executed.
			if (!context.IsAnyObjectOfTypeFetched(this.ParentGridView,
				this.customCommandInfo.ObjectTypes.ToArray()))
			{
				Visible = false;
				return;
			}

			if (!context.CanCustomCommandBeExecuted(this.customCommandInfo.IdAsGuid))
			{
				Visible = false;
			}
		}

		protected override void Init(object initData)
		{
			if (initData == null)
			{
				throw new ArgumentNullException("initData");
			}
			// Init data of any other type throws InvalidCastException here.
			CustomCommandInfo customCommandInfo = (CustomCommandInfo)initData;
			Title = customCommandInfo.Name;
			ConfirmationMessage = customCommandInfo.Confirmation;
			ToolTip = customCommandInfo.Description;
			this.customCommandInfo = customCommandInfo;
		}

		protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
		{
			return new CustomCommandGridViewOperationExecutor(this.customCommandInfo);
		}

		#endregion
	}
}
