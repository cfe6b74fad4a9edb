using System;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;


namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	/// <summary>
	/// Represents operation on grid view based on exchange task.
	/// </summary>
	public class ExchangeTasksGridViewOperation : GridViewSelectedRowOperation
	{
		#region IGridViewSelectedRowOperation members.

		/// <summary>
		/// Gets name of the type of JavaScript class(DelegateControl derived) to instatiate to configure operation control on
		/// client.
		/// </summary>
		/// <value>The name of the script type.</value>
		protected override string ScriptTypeName
		{
			get
			{
				return "Daldalio.Adaxes.RollupButtonOperation";
			}
		}

		/// <summary>
		/// Creates the executor.
		/// </summary>
		/// <returns></returns>
		protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
		{
			// Only the task handler sets selectedTask, so an executor can be created only after
			// the user has picked a task from the rollup button.
			if (!selectedTask.HasValue) throw new InvalidOperationException();

			switch (selectedTask.Value)
			{
				case ExchangeTask.EditExchangeProperties:
					return new EditExchangePropertiesOperationExecutor();
				case ExchangeTask.CreateMailbox:
					return new CreateMailBoxOperationExecutor();
				case ExchangeTask.DeleteMailbox:
					return new DeleteMailboxOperationExecutor();
				case ExchangeTask.MailEnable:
					return new MailEnableOperationExecutor();
				case ExchangeTask.GroupMailEnable:
					return new GroupMailEnableOperationExecutor();
				case ExchangeTask.MailDisable:
					return new MailDisableOperationExecutor();
				case ExchangeTask.RemoveExchangeAttributes:
					return new RemoveExchangeAttributesOperationExecutor();
				case ExchangeTask.MoveMailbox:
					return new MoveMailboxOperationExecutor();
				default:
					// A task value with no executor mapped here fails loudly rather than running
					// nothing.
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Creates the control.
		/// </summary>
		/// <returns></returns>
		protected override System.Web.UI.Control CreateControl()
		{
			// The wrapper panel takes the rollup-button style so the grid renders this operation
			// like the other rollup operations.
			ControlParentPanel.CssClass = HtmlUtils.AddCssClass(ControlParentPanel.CssClass, "itemWithRollupButton");

			rollupButton = new ExchangeTasksRollupButton();
			rollupButton.ID = "ExTasks";
			rollupButton.CaptionLabelCssClass = "grid-operation-link";
			
			rollupButton.DisabledHoverBehavior = true;

			// Picking a task from the button is what marks this operation for execution.
			rollupButton.TaskSelected += RollupButton_TaskSelected;
			
			return rollupButton;
		}

		/// <summary>
		/// Adjusts ui depending on context data.
		/// </summary>
		/// <param name="context">Adjusting ui context.</param>
		protected override void AdjustUI(GridViewOperationAdjustUIContext context)
		{
			if (context == null) throw new ArgumentNullException("context");
			base.AdjustUI(context);

			// Without Exchange in the current context, only an Office 365 tenant with Exchange
			// keeps the operation, and then only the properties task stays; every other task is
			// turned off before the checks below.
			if (!context.IsExchangeSupportedInCurrentContext(ParentGridView))
			{
				if (context.IsO365TenantWithExchangeExist(ParentGridView))
				{
					rollupButton.ExchangePropertiesVisible = true;
					rollupButton.CreateMailboxVisible = false;
					rollupButton.MoveMailboxVisible = false;
					rollupButton.DeleteMailboxVisible = false;
					rollupButton.MailEnableVisible = false;
					rollupButton.GroupMailEnableVisible = false;
					rollupButton.MailDisableVisible = false;
					rollupButton.RemoveExchangeAttributesVisible = false;
				}
				else
				{
					Visible = false;
					return;
				}
			}

			// The tasks apply only to groups, users, inetOrgPersons and contacts, so the operation
			// hides when none of these was fetched.
			if (!context.IsAnyObjectOfTypeFetched(ParentGridView, "group", "user", "inetOrgPerson", "contact"))
			{
				Visible = false;
				return;
			}

			// Configure rollup
			ExchangeTaskOperationParametersElement config = ConfigurationParameters as ExchangeTaskOperationParametersElement;
			if (config != null)
			{
				// Configuration runs before the type checks below so that a task it turns on for a
				// type that wasn't fetched is hidden again afterwards.
				rollupButton.Configure(config);
			}

			// Adjust ui.
			if (!context.IsAnyObjectOfTypeFetched(ParentGridView, "group"))
			{
				rollupButton.GroupMailEnableVisible = false;
			}
			if (!context.IsAnyObjectOfTypeFetched(ParentGridView, "user", "inetOrgPerson"))
			{
				rollupButton.CreateMailboxVisible = false;
				rollupButton.DeleteMailboxVisible = false;
				rollupButton.MoveMailboxVisible = false;
				// Mail-enable stays visible for contacts even when no user objects were fetched.
				if (!context.IsAnyObjectOfTypeFetched(ParentGridView, "contact"))
				{
					rollupButton.MailEnableVisible = false;
				}
			}

			// The rights lookup is skipped when the object types alone leave no task to show.
			if (!rollupButton.IsAnyTaskVisible)
			{
				Visible = false;
				return;
			}

			// Display according to rights available.
			ExchangeAllowedOperationsInfo allowedOperations = context.ExchangeAllowedOperationsInfo;
			// Hiding by rights can remove the last visible task, so visibility is checked a second
			// time afterwards.
			rollupButton.HideNotAllowedTasks(allowedOperations);

			if (!rollupButton.IsAnyTaskVisible)
			{
				Visible = false;
			}
		}

		#endregion

		#region Rollup button events.

		/// <summary>
		/// Handles the TaskSelected event of the rollup button control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ExchangeTaskEventArgs"/> instance containing the event data.</param>
		private void RollupButton_TaskSelected(object sender, ExchangeTaskEventArgs e)
		{
			MustBeExecuted = true;
			// The task is kept until CreateExecutor runs, which reads it to pick the executor.
			selectedTask = e.Task;
			
			OnSelectedForExecution(EventArgs.Empty);
		}

		#endregion

		#region Fields.

		/// <summary>
		/// Selected task.
		/// </summary>
		private ExchangeTask? selectedTask = null;

		/// <summary>
		/// Rollup button control.
		/// </summary>
		private ManageDirectory.Controls.ExchangeTasksRollupButton rollupButton;

		#endregion
	}
}
