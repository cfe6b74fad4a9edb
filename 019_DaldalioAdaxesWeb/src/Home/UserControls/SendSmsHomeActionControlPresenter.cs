/*
 * Sends an SMS from the home page to chosen directory objects. InitView first checks whether
 * sending SMS is supported; if it is not, it shows the error and cancels the action, skipping the
 * rest of the setup. Otherwise it sets the editor's maximum length and subscribes the OK and
 * Cancel handlers. After targets are picked, ForceUseDefaultText makes the action send its default
 * text right away without the editor. Otherwise the editor panel appears, prefilled with that
 * text. SendSmsToSelectedObjects binds each path, sends, turns COM failures into per-object error
 * results, displays them all and then redirects to the default page whatever the outcome.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    public class SendSmsHomeActionControlPresenter : TargetObjectHomeActionControlPresenter<SendSmsHomeActionControlPresenter._ISendSmsHomeActionControl>
    {
        public SendSmsHomeActionControlPresenter(_ISendSmsHomeActionControl view)
            : base(view)
        {
        }

        protected override void InitView()
        {
            base.InitView();

            string errorMessage;

            var isSupported = AdsiHelper.IsSendSmsSupported(View.Context, out errorMessage);

            // The early return skips subscribing the button handlers, so after cancelling, the OK
            // and Cancel buttons have no presenter logic.
            if (!isSupported)
            {
                var operationResult = new OperationResult(errorMessage, OperationResultType.Error);
                View.Page.DisplayResult(operationResult);

                Cancel();

                return;
            }

            var action = (SendSmsHomeAction)View.Action;

            if (!string.IsNullOrEmpty(action.Confirmation))
            {
                View.SendSmsOkButton.Confirmation = action.Confirmation;
            }

            // The length limit is read from AdsiHelper for the current context each time the view
            // initializes.
            View.SmsTextEditor.MessageMaxLength = AdsiHelper.GetSmsMaxLength(View.Context);
            View.SendSmsOkButton.Click += SendSmsOkButton_Click;
            View.SendSmsCancelButton.Click += SendSmsCancelButton_Click;
        }

        protected override void LoadView()
        {
            base.LoadView();

            // As in the other target-object actions, the editor is hidden until at least one
            // target is chosen.
            if (SelectedTargetObjectPaths.Count == 0)
            {
                View.SelectTargetObjectControl.Visible = true;
                View.SmsTextEditorPanel.Visible = false;
                return;
            }

            View.SelectTargetObjectControl.Visible = false;
            View.SmsTextEditorPanel.Visible = true;
        }

        protected override void PreRenderView()
        {
            SendSmsHomeAction action = (SendSmsHomeAction)View.Action;

            // A forced default text has no editing step, so step numbering is then left to the
            // base class, as it is for auto-selected targets.
            if (!action.TargetObjectSelectionInfo.IsObjectAutoSelected && !action.ForceUseDefaultText)
            {
                if (SelectedTargetObjectPaths.Count == 0)
                {
                    StepNumber = 1;
                }
                else
                {
                    StepNumber = 2;
                }
            }

            base.PreRenderView();
        }

        protected override void TargetObjectsAreSelected(IList<string> selectedObjectPaths)
        {
            if (selectedObjectPaths == null)
            {
                throw new ArgumentNullException("selectedObjectPaths");
            }

            base.TargetObjectsAreSelected(selectedObjectPaths);

            if (selectedObjectPaths.Count == 0)
            {
                return;
            }

            var action = (SendSmsHomeAction)View.Action;

            // The text is sent immediately on selection, and SendSmsToSelectedObjects ends with a
            // redirect, so the editor is never shown.
            if (action.ForceUseDefaultText)
            {
                SendSmsToSelectedObjects(action.DefaultText);

                return;
            }

            View.SelectTargetObjectControl.Visible = false;
            View.SmsTextEditorPanel.Visible = true;
            // The editor starts with the action's default text, which the user may change before
            // pressing OK.
            View.SmsTextEditor.Text = action.DefaultText;
        }
        
        /// <summary>
        /// Unlike the password reset, this always redirects home after displaying results, even if
        /// every send failed.
        /// </summary>
        private void SendSmsToSelectedObjects(string smsText)
        {
            OperationResult operationResult;
            var operationResults = new System.Collections.Generic.List<OperationResult>();

            foreach (string objectPath in SelectedTargetObjectPaths)
            {
                // Kept outside the try so the catch can name the object; it stays null if
                // constructing the AdsPath throws.
                AdsPath adsPath = null;

                try
                {
                    adsPath = new AdsPath(objectPath);
                    var admTop = BindToDirectoryObject(adsPath);

                    string errorMessage;

                    // The out error message is discarded; the outcome comes only from the returned
                    // OperationResult.
                    operationResult = AdsiHelper.SendSms(admTop, smsText, View.Context, out errorMessage);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    string objectFullName = adsPath != null
                        ? AdsiHelper.GetObjectFullName(adsPath)
                        : objectPath;

                    operationResult = OperationResult.CreateErrorOperationResult(objectFullName, ex, null);
                }

                operationResults.Add(operationResult);
            }

            DisplayResults(operationResults);

            View.Context.Response.Redirect("~/Default.aspx");
        }
        
        private void SendSmsOkButton_Click(object sender, EventArgs args)
        {
            // If page validation failed, nothing is sent.
            if (!View.Page.IsValid)
            {
                return;
            }

            if (SelectedTargetObjectPaths.Count == 0)
            {
                return;
            }

            SendSmsToSelectedObjects(View.SmsTextEditor.Text);
        }

        private void SendSmsCancelButton_Click(object sender, EventArgs e)
        {
            Cancel();
        }

        /// <summary>
        /// Lists the view members this presenter needs in addition to those of
        /// ITargetObjectHomeActionControl.
        /// </summary>
        public interface _ISendSmsHomeActionControl : ITargetObjectHomeActionControl
        {
            IPanel SmsTextEditorPanel { get; }
            ISmsTextEditor SmsTextEditor { get; }
            IButton SendSmsOkButton { get; }
            IButton SendSmsCancelButton { get; }
        }
    }
}
