/*
 * Lets the user send an SMS to the target object through a dialog. LoadView hides the panel when
 * the SendSms extended right is missing, when the object cannot act as IAdmSmsOps or does not
 * respond, or when SMS settings are not configured. A missing mobile number does not hide the
 * panel; instead, its message becomes the error shown when the dialog is opened. On OK,
 * AdsiHelper.SendSms sends the dialog's text, the result is displayed, and the page reloads with
 * the returned path.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    /// <summary>
    /// Represents a presenter of <see cref="T:IAdditionalOperationPanel"/> view
    /// for SMS sending operation.
    /// </summary>
    public class SendSmsOperationPanelPresenter : AdditionalOperationPanelPresenter
    {
        /// <summary>
        /// Initializes a new instance of the <see
        /// cref="SendSmsOperationPanelPresenter"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public SendSmsOperationPanelPresenter(IAdditionalOperationPanel view)
            : base(view)
        { }

        #region OperationPanelPresenter overrides

        protected override void InitView()
        {
            ISendSmsDialog dialog = GetSendSmsDialog();
            // The OK handler is attached once here, while visibility and error text are decided in
            // LoadView.
            dialog.OkClick += Dialog_OkClick;
        }

        protected override void LoadView()
        {
            if (View.TargetObject == null)
            {
                View.Visible = false;
                return;
            }

            if (!View.TargetObject.AllowedOperationsInfo.IsExtendedRightGranted(Ldap.ExtendedRights.SendSms))
            {
                View.Visible = false;
                return;
            }

            IDialogLink dialogLink = (IDialogLink)View.MainControl;

            IAdmSmsOps currentObject;
            try
            {
                // Any exception, including the FeatureNotSupportedException raised for unsupported
                // objects, is turned into null, so the panel is hidden instead of the page
                // failing.
                currentObject = GetCurrentObjectAsSmsOps();
            }
            catch (Exception)
            {
                currentObject = null;
            }

            if (currentObject == null || !currentObject.IsSmsSettingsConfigured())
            {
                View.Visible = false;
                return;
            }

            try
            {
                // This check does not hide the panel; its exception message is kept and shown when
                // the dialog link is opened.
                currentObject.EnsureMobileNumberSpecified();
            }
            catch (Exception ex)
            {
                dialogLink.OpenDialogErrorMessage = ex.Message;
            }
        }

        #endregion OperationPanelPresenter overrides

        #region Helper methods

        private ISendSmsDialog GetSendSmsDialog()
        {
            IDialogLink link = (IDialogLink)View.MainControl;
            return (ISendSmsDialog)link.Dialog;
        }

        private IAdmSmsOps GetCurrentObjectAsSmsOps()
        {
            // A target that does not implement IAdmSmsOps throws FeatureNotSupportedException,
            // which LoadView treats as unsupported.
            IAdmSmsOps result = View.TargetObject.AdmObject as IAdmSmsOps;
            if (result == null)
            {
                throw FeatureNotSupportedException.Create(View.Context);
            }

            // checking life
            result.PingIAdmSmsOps();

            return result;
        }

        #endregion Helper methods

        #region Event Handlers

        private void Dialog_OkClick(object sender, EventArgs args)
        {
            ISendSmsDialog dialog = GetSendSmsDialog();
            // the dialog checks the required fields
            string objectPath;
            // The text is taken as entered, and SendSms also returns the object path used for the
            // redirect.
            OperationResult funcResult = AdsiHelper.
                SendSms(View.TargetObject.AdmObject,
                        dialog.TextEditor.Text,
                        View.Context,
                        out objectPath);
            View.Page.DisplayResult(funcResult);

            RedirectToSamePageWithUpdatedPath(objectPath);
        }

        #endregion Event Handlers
    }
}
