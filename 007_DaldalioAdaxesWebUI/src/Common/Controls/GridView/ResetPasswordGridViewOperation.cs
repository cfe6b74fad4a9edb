/*
 * Grid operation that resets the passwords of the selected rows through a dialog. CreateControl
 * renders a link plus a ResetPasswordDialog in multiple-object mode, fed any configured
 * parameters. When OK is clicked, Dialog_OkClick copies the password or template and the options
 * into fields, clears the dialog and signals the operation for execution; CreateExecutor later
 * passes those fields to the executor. AdjustUI hides the operation unless user-type rows were
 * fetched and the force-change-password right can be executed.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Configuration.ResetPassword;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
  public class ResetPasswordGridViewOperation : GridViewSelectedRowOperation
  {
    #region Read Only Fields

    /// <summary>
    /// These fields stay unset until the dialog's OK click fills them, so CreateExecutor relies on
    /// that handler having run first.
    /// </summary>
    private string newPassword;
    private bool isTemplateUsed;
    private ResetPasswordOptions resetPasswordOptions;
    #endregion

    protected override string ScriptTypeName
    {
      get
      {
        return "Daldalio.Adaxes.DialogGridViewOperation";
      }
    }

    protected override void AdjustUI(GridViewOperationAdjustUIContext context)
    {
      if (context == null)
        throw new ArgumentNullException("context");

      base.AdjustUI(context);

      if (!context.IsAnyObjectOfTypeFetched(ParentGridView, new string[] { "user", "inetOrgPerson" }))
      {
        Visible = false;
      }
      else if (!context.CanExtendedRightOperationBeExecuted(ExtendedRights.UserForceChangePassword))
      {
        Visible = false;
      }
    }

    protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
    {
      return new ResetPasswordOperationExecutor(newPassword, isTemplateUsed, resetPasswordOptions);
    }

    protected override Control CreateControl()
    {
      Control result = new Control();

      HyperLink button = new HyperLink();
      result.Controls.Add(button);
      button.NavigateUrl = "javascript:{}";
      button.Text = Title;
      button.CssClass = "grid-operation-link";

      ResetPasswordDialog dialog = new ResetPasswordDialog();
      dialog.ID = "RPwdDlg";
      result.Controls.Add(dialog);
      dialog.OkClick += Dialog_OkClick;
      dialog.ResetPasswordControl.Mode = ResetPasswordControlMode.MultipleObjects;

      // Dialog parameters are applied only when the configuration element is of the reset-password
      // type; otherwise none are set.
      ResetPasswordOperationParametersElement parameters = ConfigurationParameters as ResetPasswordOperationParametersElement;
      if (parameters != null)
      {
        dialog.ResetPasswordControl.ConfigurationParameters = parameters.Parameters;
      }

      return result;
    }

    private void Dialog_OkClick(object sender, EventArgs e)
    {
      ResetPasswordDialog resetPasswordDialog = sender as ResetPasswordDialog;
      if (resetPasswordDialog != null)
      {
        MustBeExecuted = true; // Note: set MustBeExecuted BEFORE executing OnSelectedForExecution 
        // (There is an exception thrown in OnSelectedForExecution method)
        isTemplateUsed = (resetPasswordDialog.ResetPasswordControl.PasswordInputType == ResetPasswordInputType.GenerateUsingTemplate);
        if (isTemplateUsed)
          newPassword = resetPasswordDialog.ResetPasswordControl.PasswordTemplate;
        else
          newPassword = resetPasswordDialog.ResetPasswordControl.Password;

        resetPasswordOptions = resetPasswordDialog.ResetPasswordControl.BuildResetPasswordOptions();
        // Reset only after the values and options are read, so the next opening of the dialog
        // starts from defaults without losing this submission.
        resetPasswordDialog.ResetPasswordControl.ResetToDefaults();
        OnSelectedForExecution(EventArgs.Empty);
      }
    }
  }
}
