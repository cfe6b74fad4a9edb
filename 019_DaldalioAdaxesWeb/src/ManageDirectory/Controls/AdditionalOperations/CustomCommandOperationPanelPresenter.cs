/*
 * Shows one configured custom command as a link and runs it on the target object when clicked.
 * LoadView hides the panel when the target is missing, the command info is missing, or the
 * extended right whose GUID is the command Id is not granted. Otherwise it copies the command's
 * name, description, optional confirmation text and optional icon index onto the view. The click
 * handler executes the command through AdsiHelper, displays the result and redirects to the path
 * the command returns.
 */
using System;
using System.Globalization;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    public class CustomCommandOperationPanelPresenter : AdditionalOperationPanelPresenter
    {
        public CustomCommandOperationPanelPresenter(ICustomCommandOperationPanel view)
            : base(view)
        { }

        protected override void InitView()
        {
            base.InitView();

            var linkButton = (ILinkButton)View.MainControl;
            linkButton.Click += LinkButton_Click;
        }

        protected override void LoadView()
        {
            base.LoadView();

            var panel = (ICustomCommandOperationPanel)View;

            if (View.TargetObject == null)
            {
                View.Visible = false;
                return;
            }

            if (panel.CustomCommandInfo == null)
            {
                View.Visible = false;
                return;
            }

            CustomCommandInfo commandInfo = panel.CustomCommandInfo;

            // The command Id is parsed as the GUID of the extended right checked below. new Guid
            // throws if the Id is not in a GUID format.
            var commandId = new Guid(commandInfo.Id);
            DirectoryObjectAllowedOperationsInfo operationsInfo = panel.TargetObject.AllowedOperationsInfo;
            if (!operationsInfo.IsExtendedRightGranted(commandId))
            {
                View.Visible = false;
                return;
            }

            var linkButton = (ILinkButton)panel.MainControl;

            linkButton.Text = commandInfo.Name;
            linkButton.ToolTip = commandInfo.Description;
            // The escaped text is placed in a JavaScript confirm() call. Returning false from
            // OnClientClick cancels the postback, so LinkButton_Click runs only after the user
            // agrees. With no confirmation text, OnClientClick is not set here.
            if (!String.IsNullOrEmpty(commandInfo.Confirmation))
            {
                linkButton.OnClientClick = string.Format(
                    CultureInfo.InvariantCulture,
                    "return confirm(\"{0}\");",
                    JavaScriptUtils.EscapeString(commandInfo.Confirmation, false));
            }

            // The icon is set only when IconIndex has a value; it is used as the index of a custom
            // icon.
            if (commandInfo.IconIndex != null)
            {
                panel.IsIconVisible = true;
                panel.IconInfo = new OperationIconInfo(
                    OperationIconType.Custom,
                    commandInfo.IconIndex.Value);
            }
        }

        private void LinkButton_Click(object sender, EventArgs e)
        {
            var panel = (ICustomCommandOperationPanel)View;
            // ExecuteCustomCommand fills newPath, and the redirect below uses it.
            var newPath = String.Empty;

            OperationResult operationResult =
                AdsiHelper.ExecuteCustomCommand(View.TargetObject.AdmObject, panel.CustomCommandInfo.Id, out newPath);

            View.Page.DisplayResult(operationResult);
            RedirectToSamePageWithUpdatedPath(newPath);
        }
    }
}
