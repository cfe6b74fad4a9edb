/*
 * Builds the mail tip editing area of an Exchange parameters editor and hands its panel and text
 * box to a presenter. CreateChildControls appends a titled multi-line text box, an example label,
 * a length validator with a callout, and a help note to the base editor's ContentPanel. The
 * presenter, created through CreatePresenter, reaches the panel and text box only through the
 * explicit interface properties. Those properties call EnsureChildControls, so the presenter can
 * use them before the control tree would otherwise be built. The validator joins
 * ExchangeValidationGroup, so it is checked together with the base editor's other validators.
 */
using System;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    public class MailTipExchangeParametersEditor : ExchangeParametersEditor, MailTipExchangeParametersEditorPresenter._IMailTipExchangeParametersEditor
    {
        /// <summary>
        /// Root of the mail tip area and the panel returned to the presenter; created in
        /// CreateChildControls and null until then.
        /// </summary>
        private Panel mailTipPanel;
        private TextBox mailTipTextBox;
        private MailTipValidator mailTipValidator;

        /// <summary>
        /// Limit shown in the title tip and passed to the validator as MaxDisplayedChars; it is
        /// separate from the limit below.
        /// </summary>
        private const int MailTipMaxDisplayedChars = 175;
        /// <summary>
        /// Passed to the validator as MaxChars; the title tip shows MailTipMaxDisplayedChars, not
        /// this value.
        /// </summary>
        private const int MailTipMaxChars = 500;

        private const string defaultCssClass = "mailTipEditor";
        private const string textAreaCssClass = "mailTipEditor-textAreaPanel";
        private const string HelpPanelCssClass = "mailTipEditor-helpPanel";

        #region MailTipExchangeParametersEditorPresenter._IMailTipExchangeParametersEditor implementation

        /// <summary>
        /// Calls EnsureChildControls first so the presenter gets the built panel rather than null
        /// when it asks before the normal child-control stage.
        /// </summary>
        IPanel MailTipExchangeParametersEditorPresenter._IMailTipExchangeParametersEditor.MailTipPanel
        {
            get
            {
                EnsureChildControls();
                return mailTipPanel;
            }
        }

        ITextBox MailTipExchangeParametersEditorPresenter._IMailTipExchangeParametersEditor.MailTipTextBox
        {
            get
            {
                EnsureChildControls();
                return mailTipTextBox;
            }
        }

        #endregion MailTipExchangeParametersEditorPresenter._IMailTipExchangeParametersEditor implementation

        #region ExchangeParametersEditor overrides

        /// <summary>
        /// The base runs first, so its controls come before the mail tip area in the tree, and
        /// ContentPanel is used only after the base has run.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            mailTipPanel = new Panel();
            ContentPanel.Controls.Add(mailTipPanel);

            Panel textAreaPanel = new Panel();
            mailTipPanel.Controls.Add(textAreaPanel);
            textAreaPanel.CssClass = textAreaCssClass;

            TitlePanel titlePanel = new TitlePanel();
            textAreaPanel.Controls.Add(titlePanel);
            titlePanel.Title = global::Resources.ManageDirectoryStrings.MailTip;
            // For example, if the MaxChars resource is "Max {0} characters", the tip reads "(Max
            // 175 characters)".
            titlePanel.Tip = "("
                + String.Format(global::Resources.ManageDirectoryStrings.MaxChars, MailTipMaxDisplayedChars)
                + ")";

            mailTipTextBox = new TextBox();
            // A fixed ID is set because the validator's ControlToValidate and its own ID are built
            // from it.
            mailTipTextBox.ID = "MailTipTB";
            textAreaPanel.Controls.Add(mailTipTextBox);
            mailTipTextBox.TextMode = TextBoxMode.MultiLine;

            Label exampleLabel = new Label();
            textAreaPanel.Controls.Add(exampleLabel);
            exampleLabel.CssClass = "inline-block helpTipLabel";
            exampleLabel.Text = String.Format("{0} {1}", global::Resources.ManageDirectoryStrings.Example,
                global::Resources.ManageDirectoryStrings.MailTipExample);

            mailTipValidator = new MailTipValidator();
            // The IDs chain from the text box: "MailTipTB" gives "MailTipTBVal", and the callout
            // below gets "MailTipTBVal_Ex".
            mailTipValidator.ID = mailTipTextBox.ID + "Val";
            mailTipValidator.ControlToValidate = mailTipTextBox.ID;
            // With Display set to None the validator renders no inline text; its ErrorMessage
            // appears through the callout extender that targets it.
            mailTipValidator.Display = ValidatorDisplay.None;
            mailTipValidator.ValidationGroup = ExchangeValidationGroup;
            mailTipValidator.MaxChars = MailTipMaxChars;
            mailTipValidator.MaxDisplayedChars = MailTipMaxDisplayedChars;
            mailTipValidator.SetFocusOnError = true;
            mailTipValidator.ErrorMessage = global::Resources.ManageDirectoryStrings.InvalidLength;
            mailTipPanel.Controls.Add(mailTipValidator);

            // Points at the validator by ID, so the validator's ID has to be set before this line.
            ValidatorCalloutExtender valCalloutEx = new ValidatorCalloutExtender();
            valCalloutEx.ID = mailTipValidator.ID + "_Ex";
            valCalloutEx.TargetControlID = mailTipValidator.ID;
            valCalloutEx.Width = new Unit(300);
            mailTipPanel.Controls.Add(valCalloutEx);

            Panel helpPanel = new Panel();
            mailTipPanel.Controls.Add(helpPanel);
            helpPanel.CssClass = HelpPanelCssClass;

            Panel separatorPanel = new Panel();
            helpPanel.Controls.Add(separatorPanel);
            separatorPanel.CssClass = "separatorPanel";

            Label helpLabel = new Label();
            helpPanel.Controls.Add(helpLabel);
            helpLabel.CssClass = "inline-block helpTipLabel";
            helpLabel.Text = global::Resources.ManageDirectoryStrings.MailTipHelp;
        }

        /// <summary>
        /// Throws on a null builder before the base runs, then appends "mailTipEditor" after the
        /// base's classes.
        /// </summary>
        protected override void BuildCssClass(System.Text.StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null) throw new ArgumentNullException("cssClassBuilder");

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }

        protected override Daldalio.Adaxes.Web.Common.IPresenter CreatePresenter()
        {
            return new MailTipExchangeParametersEditorPresenter(this);
        }

        #endregion ExchangeParametersEditor overrides
    }
}
