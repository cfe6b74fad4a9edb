/*
 * Serves a mail form as the view for SendMailPagePresenter. Properties expose the raw To, CC, Bcc,
 * Subject and Text values. The presenter is loaded on each request and asked to send when Send is
 * clicked on a valid page. The CC and Bcc rows start hidden on every request and are shown again
 * from client state the browser posts back. The return address comes from the ReturnUrl query
 * parameter when it passes IsLocalUrl, and otherwise falls back to the default page. It serves
 * both as the cancel target and as the redirect in DisplayOriginalPage.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Mail;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Utils;
using Resources;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
    [ClientScriptReference(ScriptFilePath="~/ClientSide/UserControls/SendMailControl.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.SendMailControl")]
    public class SendMailControl : ScriptUserControlBase, ISendMailPageView, IViewBase
    {
        /// <summary>
        /// Created lazily by the Presenter property, once per control instance.
        /// </summary>
        private SendMailPagePresenter presenter;

        protected TextBox ToTextBox;
        protected RequiredFieldValidator ToTextBoxRequiredValidator;
        protected ValidatorCalloutExtender ToTextBoxRequiredValidatorEx;
        protected RegularExpressionValidator ToTextBoxRegExValidator;
        protected ValidatorCalloutExtender ToTextBoxRegExValidatorEx;
        protected Panel CcRowPanel;
        protected TextBox CcTextBox;
        protected RegularExpressionValidator CcTextBoxRegExValidator;
        protected ValidatorCalloutExtender CcTextBoxRegExValidatorEx;
        protected Panel BccRowPanel;
        protected TextBox BccTextBox;
        protected RegularExpressionValidator BccTextBoxRegExValidator;
        protected ValidatorCalloutExtender BccTextBoxRegExValidatorEx;
        protected HyperLink AddCcLink;
        protected Label CcBccSeparatorLabel;
        protected HyperLink AddBccLink;
        protected TextBox SubjectTextBox;
        protected TextBox TextTextBox;
        protected Button SendButton;
        protected FormSubmitComponent FSComponent;

        public SendMailControl()
        {
            // Turns on client state, which LoadClientState below reads to restore the CC and Bcc
            // rows.
            EnabledClientState = true;
        }

        /// <summary>
        /// These getters return the text as typed. Checks on it come from the validators, which are
        /// enforced through Page.IsValid before sending.
        /// </summary>
        public string To
        {
            get { return ToTextBox.Text; }
        }

        public string CC
        {
            get { return CcTextBox.Text; }
        }

        public string Bcc
        {
            get { return BccTextBox.Text; }
        }

        public string Subject
        {
            get { return SubjectTextBox.Text; }
        }

        public string Text
        {
            get { return TextTextBox.Text; }
        }

        public void DisplayOriginalPage()
        {
            // Passing true ends the response, so nothing after the redirect runs in this request.
            Response.Redirect(ReturnUrl, true);
        }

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

        private string ReturnUrl
        {
            get
            {
                // Missing, empty or non-local values all fall back to Pages.Default, so only URLs
                // that pass IsLocalUrl are used.
                string returnUrl = Request.QueryString[UrlParametersNames.ReturnUrl];
                if (String.IsNullOrEmpty(returnUrl) || !IsLocalUrl(returnUrl))
                {
                    returnUrl = Pages.Default;
                }

                return returnUrl;
            }
        }

        private static bool IsLocalUrl(string url)
        {
            if (url.StartsWith("~", StringComparison.Ordinal))
            {
                url = url.Substring(1);
                if (!url.StartsWith("/", StringComparison.Ordinal))
                {
                    return false;
                }
            }

            foreach (char c in url)
            {
                if (Char.IsControl(c))
                {
                    return false;
                }
            }

            if (url.StartsWith("//", StringComparison.Ordinal) ||
                url.StartsWith("/\\", StringComparison.Ordinal) ||
                url.StartsWith("\\", StringComparison.Ordinal))
            {
                return false;
            }

            Uri uri;
            return Uri.TryCreate(url, UriKind.Relative, out uri);
        }

        /// <summary>
        /// Hidden server controls aren't rendered, so the two Add links and the separator are
        /// passed only while Visible. The rows and text boxes are always rendered and always
        /// passed.
        /// </summary>
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

            if (AddBccLink.Visible)
            {
                descriptor.AddElementProperty("addBccLink", AddBccLink.ClientID);
            }

            if (AddCcLink.Visible)
            {
                descriptor.AddElementProperty("addCcLink", AddCcLink.ClientID);
            }

            descriptor.AddElementProperty("bccRow", BccRowPanel.ClientID);
            descriptor.AddElementProperty("bccTextBox", BccTextBox.ClientID);

            if (CcBccSeparatorLabel.Visible)
            {
                descriptor.AddElementProperty("ccBccSeparatorLabel", CcBccSeparatorLabel.ClientID);
            }

            descriptor.AddElementProperty("ccRow", CcRowPanel.ClientID);
            descriptor.AddElementProperty("ccTextBox", CcTextBox.ClientID);

            descriptor.AddElementProperty("subjectTextBox", SubjectTextBox.ClientID);

            descriptor.AddElementProperty("textTextBox", TextTextBox.ClientID);

            // Passed as a component reference, unlike the element references above.
            descriptor.AddComponentProperty("formSubmitComponent", FSComponent.ClientID);
        }

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();
            // The page title comes from the control's local resource SendMail.
            Page.Title = (string)GetLocalResourceObject("SendMail");
        }

        protected override void LoadClientState(string source)
        {
            if (String.IsNullOrEmpty(source))
            {
                return;
            }

            // The state is a JSON object. Only true values of ccRowVisible and bccRowVisible
            // change anything, and a non-boolean value makes the cast throw.
            var serializer = new JavaScriptSerializer();
            var state = serializer.Deserialize<Dictionary<string, object>>(source);

            if (state.ContainsKey("ccRowVisible"))
            {
                bool ccRowWasVisible = (bool)state["ccRowVisible"];
                if (ccRowWasVisible)
                {
                    // Clearing the display style undoes the none set in OnInit. The Add link and
                    // the separator are hidden because the row is already open;
                    // {"ccRowVisible":true}, for example, opens the CC row.
                    CcRowPanel.Style[HtmlTextWriterStyle.Display] = String.Empty;
                    AddCcLink.Visible = false;
                    CcBccSeparatorLabel.Visible = false;
                }
            }

            if (state.ContainsKey("bccRowVisible"))
            {
                bool bccRowWasVisible = (bool)state["bccRowVisible"];
                if (bccRowWasVisible)
                {
                    BccRowPanel.Style[HtmlTextWriterStyle.Display] = String.Empty;
                    AddBccLink.Visible = false;
                    // Opening either row hides the shared separator.
                    CcBccSeparatorLabel.Visible = false;
                }
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // Both rows start hidden on every request; LoadClientState shows them again when the
            // client reports them open.
            CcRowPanel.Style[HtmlTextWriterStyle.Display] = "none";
            BccRowPanel.Style[HtmlTextWriterStyle.Display] = "none";
            base.OnInit(e);
            
            SendButton.Click += SendButton_Click;

            // The submit component gets the Send button and, as its cancel target, the same
            // ReturnUrl used after sending.
            FSComponent.SubmitButton = SendButton;
            FSComponent.CancelButtonUrl = ReturnUrl;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Presenter.Load runs on every request, postbacks included.
            Presenter.Load();
            // The email query value prefills To only on the first request, so edits made before a
            // postback are not overwritten.
            if (!IsPostBack && !String.IsNullOrEmpty(Request.QueryString["email"]))
            {
                ToTextBox.Text = Request.QueryString["email"];
            }
        }

        protected override string SaveClientState()
        {
            // No state goes from the server to the client; row visibility depends only on what the
            // browser posts.
            return null;
        }

        private void SendButton_Click(object sender, EventArgs e)
        {
            // Sends only when every validator on the page passed; button validation runs before
            // this handler.
            if (Page.IsValid)
            {
                Presenter.SendMail();
            }
        }
    }
}
