using System;
using System.Web.UI;

using Resources;
using Daldalio.Adaxes.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations
{
    /// <summary>
    /// Represents a panel holding the change password operation. The operation opens
    /// a dialog window for the user to change the password of another user object.
    /// </summary>
    public class ChangePasswordOperationPanel : AdditionalOperationPanel
    {
        protected override IPresenter CreatePresenter()
        {
            return new ChangePasswordOperationPanelPresenter(this);
        }

        protected override Control CreateMainControl(Control parentControl)
        {
            //Preconditions
            if (parentControl == null)
            {
                // The link is added under this parent, so a parent is required.
                throw new ArgumentNullException("parentControl");
            }

            //Body
            DialogHyperLink changePasswordLink = new DialogHyperLink();
            // The link is added to the parent before it is configured, in the same order as the
            // other operation panels.
            parentControl.Controls.Add(changePasswordLink);
            changePasswordLink.LinkCssClass = ChangePasswordOperationPanel.AdditionalOperationLinkCssClass;

            changePasswordLink.LinkText = ManageDirectoryStrings.ChangePassword;

            ChangePasswordDialog dialog = new ChangePasswordDialog();
            // A fixed ID keeps the dialog's client ID the same between requests.
            dialog.ID = "ChangePwdDlg";
            changePasswordLink.Dialog = dialog;
            
            return changePasswordLink;
        }
    }
}
