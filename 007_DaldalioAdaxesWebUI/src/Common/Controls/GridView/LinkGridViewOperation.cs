/*
 * Base class for grid operations that render as a LinkButton and act on selected rows. A click
 * raises the link's Command, which Link_Command hands to DoCommand; the default DoCommand marks
 * the operation for execution and raises SelectedForExecution. The client counterpart is the
 * LinkGridViewOperation script type, which gets a confirmationMessage parameter only when a
 * non-empty message is set.
 */
namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	using Daldalio.Adaxes.Web.Common.Controls.GridView;
	using Daldalio.Adaxes.Web.Script;

	public abstract class LinkGridViewOperation : GridViewSelectedRowOperation
	{
		private string confirmationMessage;

		private string toolTip;

		#region GridViewSelectedRowOperation Members

		protected override string ScriptTypeName
		{
			get { return "Daldalio.Adaxes.LinkGridViewOperation"; }
		}

		protected override void AddScriptDescriptorParameters(ScriptClassDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.AddScriptDescriptorParameters(descriptor);

			if (!String.IsNullOrEmpty(ConfirmationMessage))
			{
				descriptor.InitParams.Add("confirmationMessage", ConfirmationMessage);
			}
		}

		/// <summary>
		/// Title and ToolTip are read when the link is created, so they must be set beforehand, as
		/// CustomCommandGridViewOperation.Init does.
		/// </summary>
		protected override Control CreateControl()
		{
			LinkButton link = new LinkButton();
			link.Text = Title;
			link.ID = "Link";
			link.CssClass = "grid-operation-link";
			link.ToolTip = this.ToolTip;
			link.Command += new CommandEventHandler(Link_Command);
			return link;
		}

		#endregion

		#region Public Properties

		public string ConfirmationMessage
		{
			get { return this.confirmationMessage; }
			set { this.confirmationMessage = value; }
		}

		public string ToolTip
		{
			get { return this.toolTip; }
			set { this.toolTip = value; }
		}

		#endregion

		#region Virtual Infrastructure

		/// <summary>
		/// Handles the command event of this operation.
		/// The default implementation calls the <see cref="GridViewSelectedRowOperation.OnSelectedForExecution"/>
		/// method, in effect raising <see cref="GridViewSelectedRowOperation.SelectedForExecution"/> event.
		/// Some specific operations are doing their own processing.
		/// </summary>
		/// <param name="commandArgs"></param>
		protected virtual void DoCommand(CommandEventArgs commandArgs)
		{
			// The flag is set before the event is raised, so SelectedForExecution handlers already
			// see MustBeExecuted as true.
			this.MustBeExecuted = true;
			OnSelectedForExecution(EventArgs.Empty);
		}

		#endregion

		#region Event Handlers

		private void Link_Command(object sender, CommandEventArgs e)
		{
			this.DoCommand(e);
		}

		#endregion
	}
}
