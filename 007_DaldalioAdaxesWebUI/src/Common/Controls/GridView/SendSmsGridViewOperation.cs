/*
 * Grid operation that sends an SMS to the selected rows through a dialog. The dialog's OK click
 * stores the entered text, clears the editor and signals execution, and CreateExecutor then hands
 * the stored text to the executor. AdjustUI hides the operation unless SMS is supported for the
 * grid, user, inetOrgPerson or contact rows were fetched, and the send-SMS right can be executed.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
  public class SendSmsGridViewOperation : GridViewSelectedRowOperation
  {
    #region Read Only Fields

    /// <summary>
    /// Filled only by Dialog_OkClick; CreateExecutor reads it afterwards.
    /// </summary>
    private string smsText;
    #endregion

    protected override string ScriptTypeName
    {
      get
      {
        return "Daldalio.Adaxes.DialogGridViewOperation";
      }
    }

    protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
    {
      return new SendSmsGridViewOperationExecutor(smsText);
    }

    protected override Control CreateControl()
    {
      Control result = new Control();

      HyperLink button = new HyperLink();
      result.Controls.Add(button);
      button.NavigateUrl = "javascript:{}";
      button.Text = Title;
      button.CssClass = "grid-operation-link";

      SendSmsDialog dialog = new SendSmsDialog();
      dialog.ID = "SendSmsDlg";
      result.Controls.Add(dialog);
      dialog.OkClick += Dialog_OkClick;

      return result;
    }

    protected override void AdjustUI(GridViewOperationAdjustUIContext context)
    {
      if (context == null)
        throw new ArgumentNullException("context");

      base.AdjustUI(context);

      // The checks run in order and the first failing one hides the operation, so the later checks
      // are skipped.
      if (!context.IsSendSmsSupported(ParentGridView))
      {
        Visible = false;
      }
      else if (!context.IsAnyObjectOfTypeFetched(ParentGridView, new string[] { "user", "inetOrgPerson", "contact" }))
      {
        Visible = false;
      }
      else if (!context.CanExtendedRightOperationBeExecuted(ExtendedRights.SendSms))
      {
        Visible = false;
      }
    }

    private void Dialog_OkClick(object sender, EventArgs e)
    {
      SendSmsDialog sendSmsDialog = sender as SendSmsDialog;
      if (sendSmsDialog != null)
      {
        MustBeExecuted = true; // Note: set MustBeExecuted BEFORE executing OnSelectedForExecution
        // (There is an exception thrown in OnSelectedForExecution method)
        smsText = sendSmsDialog.TextEditor.Text;
        sendSmsDialog.TextEditor.Text = String.Empty; // So the dialog will be empty for the next time it's opened.
        OnSelectedForExecution(EventArgs.Empty);
      }
    }
  }
}
