using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Script;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Represents an operation associated with a GridView and may be executed
    /// through a client-side hyperlink.
    /// </summary>
    public abstract class LinkGridViewOperation : GridViewSelectedRowOperation
    {
        private string confirmationMessage;

        /// <summary>
        /// When overridden in a derived class, gets the type Id as registered in the
        /// Adaxes client-side framework.
        /// </summary>
        protected override string ScriptTypeName
        {
            get { return "Daldalio.Adaxes.LinkGridViewOperation"; }
        }

        /// <summary>
        /// Adds the deserialization parameters for the client-side component
        /// that represents the current operation in
        /// the Adaxes client-side framework.
        /// </summary>
        /// <param name="descriptor">The descriptor of the client-side component.
        /// </param>
        protected override void AddScriptDescriptorParameters(
            ScriptClassDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.AddScriptDescriptorParameters(descriptor);

            // The confirmation prompt is sent only when a message is set; without one, clicking
            // the link runs the operation at once.
            if (!String.IsNullOrEmpty(ConfirmationMessage))
            {
                descriptor.InitParams.Add("confirmationMessage",
                    ConfirmationMessage);
            }
        }
        protected override Control CreateControl()
        {
            LinkButton link = new LinkButton();
            link.Text = Title;
            link.ID = ControlId;
            link.Command += new CommandEventHandler(Link_Command);

            return link;
        }

        /// <summary>
        /// Gets or sets the message to be displayed in a confirmation prompt
        /// that appears when the client clicks on the link.
        /// </summary>
        public string ConfirmationMessage
        {
            get { return confirmationMessage; }
            set { confirmationMessage = value; }
        }

        /// <summary>
        /// Performs the actual execution of the command.
        /// </summary>
        /// <param name="commandArgs">A <see cref="CommandEventArgs"/>
        /// object that describes the invoked command.</param>
        protected virtual void DoCommand(CommandEventArgs commandArgs)
        {
            // Only marks the operation for execution and raises the event; the actual work is done
            // by the executor.
            MustBeExecuted = true;
            OnSelectedForExecution(EventArgs.Empty);
        }

        private void Link_Command(object sender, CommandEventArgs e)
        {
            DoCommand(e);
        }
    }
}
