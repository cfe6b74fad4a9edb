/*
 * Renders a mail form and acts as the view for a presenter it creates on first use, which reads
 * the recipient, subject and text properties and does the sending. The Cc and Bcc rows start
 * hidden. The client reports through client state which rows the user opened, and LoadClientState
 * reveals those rows and hides the links that opened them. The send button doubles as the
 * form-submit component's button, and a click sends only when page validation passes.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.Mail.UserControls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Common;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common.Controls;
using Button = Daldalio.Adaxes.Web.UI.Common.Controls.Button;
using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;

namespace Daldalio.Adaxes.Web.UI.Mail.UserControls
{
    [ClientScriptComponentType("Daldalio.Adaxes.SendMailControl")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Mail/SendMailControl.js")]
    public class SendMailControl : ScriptUserControlBase, ISendMailPageView
    {
        private SendMailPagePresenter presenter;

        protected TextBox ToTextBox;
        protected RequiredFieldValidator ToTextBoxRequiredValidator;
        protected ValidatorCalloutExtender ToTextBoxRequiredValidatorEx;
        protected RegularExpressionValidator ToTextBoxRegExValidator;
        protected ValidatorCalloutExtender ToTextBoxRegExValidatorEx;
        protected HtmlTableRow CcRow;
        protected TextBox CcTextBox;
        protected RegularExpressionValidator CcTextBoxRegExValidator;
        protected ValidatorCalloutExtender CcTextBoxRegExValidatorEx;
        protected HtmlTableRow BccRow;
        protected TextBox BccTextBox;
        protected RegularExpressionValidator BccTextBoxRegExValidator;
        protected ValidatorCalloutExtender BccTextBoxRegExValidatorEx;
        protected HtmlTableRow LinksRow;
        protected HyperLink AddCcLink;
        protected Label CcBccSeparatorLabel;
        protected HyperLink AddBccLink;
        protected TextBox SubjectTextBox;
        protected TextBox TextTextBox;
        protected Button SendButton;
        protected FormSubmitComponent FSComponent;

        public SendMailControl()
        {
            EnabledClientState = true;
        }

        public string To
        {
            get { return ToTextBox.Text; }
            set { ToTextBox.Text = value; }
        }

        public string CC { get { return CcTextBox.Text; } }
        public string Bcc { get { return BccTextBox.Text; } }
        public string Subject { get { return SubjectTextBox.Text; } }
        public string Text { get { return TextTextBox.Text; } }

        public string CancelButtonUrl
        {
            get { return FSComponent.CancelButtonUrl; }
            set { FSComponent.CancelButtonUrl = value; }
        }

        #region Methods

        protected override void OnInit(EventArgs e)
        {
            // The rows are hidden with a CSS display style, not Visible = false, so they are still
            // rendered and client script can show them without a postback.
            CcRow.Style[HtmlTextWriterStyle.Display] = "none";
            BccRow.Style[HtmlTextWriterStyle.Display] = "none";

            base.OnInit(e);

            SendButton.Click += new EventHandler(SendButton_Click);
            // The same button that raises the send click is handed to the submit component as its
            // submit button.
            FSComponent.SubmitButton = SendButton;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // First access creates the presenter, after the base OnLoad has run.
            Presenter.Load();
        }

        #endregion

        #region Implementation of SendMail scripts

        // Scripting methods are defined in a .js file

        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);
            
            // Passes the submit component's client ID so the client-side object receives it as its
            // formSubmitComponent property.
            descriptor.AddComponentProperty("formSubmitComponent", FSComponent.ClientID);
        }

        #endregion

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();
            // The page title comes from this control's local resource key SendMail.
            Page.Title = (string)GetLocalResourceObject("SendMail");
        }

        /// <summary>
        /// The source is a JSON object. For example, {"ccRowVisible":true,"bccRowVisible":false}
        /// shows the Cc row and hides the Add Cc link and the separator, while the Add Bcc link
        /// stays. An empty source leaves both rows hidden.
        /// </summary>
        protected override void LoadClientState(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return;
            }

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Dictionary<string, object> value = serializer.Deserialize<Dictionary<string, object>>(source);

            bool ccVisible = false;
            if (value.ContainsKey("ccRowVisible"))
            {
                // The cast expects a JSON boolean. If the key is present with false, the row stays
                // hidden.
                ccVisible = (bool)value["ccRowVisible"];

                if (ccVisible)
                {
                    CcRow.Style[HtmlTextWriterStyle.Display] = "";
                    AddCcLink.Visible = false;
                    // The separator goes as soon as either row opens, since at most one link
                    // remains beside it.
                    CcBccSeparatorLabel.Visible = false;
                }
            }

            bool bccVisible = false;
            if (value.ContainsKey("bccRowVisible"))
            {
                bccVisible = (bool)value["bccRowVisible"];

                if (bccVisible)
                {
                    BccRow.Style[HtmlTextWriterStyle.Display] = "";
                    AddBccLink.Visible = false;
                    CcBccSeparatorLabel.Visible = false;
                }
            }

            // With both rows open neither link is needed, so the whole links row is left out of
            // the output.
            if (ccVisible)
            {
                if (bccVisible)
                {
                    LinksRow.Visible = false;
                }
            }
        }

        /// <summary>
        /// Returning null means no state is sent from the server to the client.
        /// </summary>
        protected override string SaveClientState()
        {
            return null;
        }

        /// <summary>
        /// Created once with this control as its view, then reused for the rest of the request.
        /// </summary>
        private SendMailPagePresenter Presenter
        {
            get
            {
                if (presenter == null)
                {
                    presenter = new SendMailPagePresenter(this);
                }

                return presenter;
            }
        }

        private void SendButton_Click(object sender, EventArgs e)
        {
            // The validators on the To, Cc and Bcc boxes must all pass; otherwise the click does
            // nothing.
            if (Page.IsValid)
            {
                Presenter.SendMail();
            }
        }

        #region Implementation of IControl

        /// <summary>
        /// These explicit interface events forward to the control's own Init, Load and PreRender.
        /// Handlers added through the view interface therefore run in the normal page lifecycle.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { base.Init += value; }
            remove { base.Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { base.Load += value; }
            remove { base.Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { base.PreRender += value; }
            remove { base.PreRender -= value; }
        }

        #endregion
    }
}
