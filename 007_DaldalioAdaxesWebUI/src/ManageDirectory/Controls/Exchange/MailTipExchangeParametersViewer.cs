/*
 * Shows the mail tip of an Exchange mailbox as a read-only viewer that a presenter fills in.
 * CreateChildControls adds a disabled-state panel and an enabled panel holding a label straight to
 * the viewer's own Controls, followed by a separator, a help note and the edit button. The
 * presenter reaches those panels and the label only through explicit interface properties, and
 * each property calls EnsureChildControls first. LoadParameters sends incoming mailbox parameters
 * on to that presenter.
 */
using System;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    public class MailTipExchangeParametersViewer : ExchangeParametersViewer, MailTipExchangeParametersViewerPresenter._IMailTipExchangeParametersViewer
    {
        /// <summary>
        /// Base-class panel whose Message is set to the mail-tip-disabled text; it is created next
        /// to the enabled panel, and both are handed to the presenter.
        /// </summary>
        private ExchangeParametersViewer.DisabledParameterPanel disabledMailTipPanel;
        private Panel enabledMailTipPanel;
        /// <summary>
        /// Holds the mail tip text; placed inside enabledMailTipPanel.
        /// </summary>
        private Label mailTipLabel;

        private const string DefaultCssClass = "mailTipViewer";
        private const string MailTipPanelCssClass = "mailTipViewer-mailTipPanel";
        private const string HelpPanelCssClass = "mailTipViewer-helpPanel";

        #region MailTipExchangeParametersViewerPresenter._IMailTipExchangeParametersViewer implementation

        /// <summary>
        /// Builds child controls on demand so the presenter never gets null, even if it asks before
        /// the normal child-control stage.
        /// </summary>
        ILabel MailTipExchangeParametersViewerPresenter._IMailTipExchangeParametersViewer.MailTipLabel
        {
            get
            {
                EnsureChildControls();
                return mailTipLabel;
            }
        }

        IPanel MailTipExchangeParametersViewerPresenter._IMailTipExchangeParametersViewer.DisabledMailTipPanel
        {
            get
            {
                EnsureChildControls();
                return disabledMailTipPanel;
            }
        }

        IPanel MailTipExchangeParametersViewerPresenter._IMailTipExchangeParametersViewer.EnabledMailTipPanel
        {
            get
            {
                EnsureChildControls();
                return enabledMailTipPanel;
            }
        }

        #endregion MailTipExchangeParametersViewerPresenter._IMailTipExchangeParametersViewer implementation

        #region ExchangeParametersViewer overrides

        protected override Daldalio.Adaxes.Web.Common.IPresenter CreatePresenter()
        {
            return new MailTipExchangeParametersViewerPresenter(this);
        }

        /// <summary>
        /// The cast works only while Presenter is the object CreatePresenter returns; a presenter
        /// of any other type would make it throw InvalidCastException.
        /// </summary>
        protected override void LoadParameters(IAdmExchangeMailParameters parameters)
        {
            ((MailTipExchangeParametersViewerPresenter)Presenter).LoadParameters(parameters);
        }

        /// <summary>
        /// Children are added in render order: disabled panel, enabled panel, separator, help
        /// panel, then the edit button.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Added to this.Controls directly, not to a content panel as in the editor.
            disabledMailTipPanel = new ExchangeParametersViewer.DisabledParameterPanel();
            this.Controls.Add(disabledMailTipPanel);
            disabledMailTipPanel.Message = global::Resources.ManageDirectoryStrings.MailTipDisabled;

            enabledMailTipPanel = new Panel();
            this.Controls.Add(enabledMailTipPanel);
            enabledMailTipPanel.CssClass = MailTipPanelCssClass;

            mailTipLabel = new Label();
            enabledMailTipPanel.Controls.Add(mailTipLabel);

            // The separator and help panel are created whatever the mail tip state is.
            Panel separatorPanel = new Panel();
            this.Controls.Add(separatorPanel);
            separatorPanel.CssClass = "separatorPanel";

            Panel helpPanel = new Panel();
            this.Controls.Add(helpPanel);
            helpPanel.CssClass = HelpPanelCssClass;

            Label helpLabel = new Label();
            helpPanel.Controls.Add(helpLabel);
            helpLabel.CssClass = "helpTipLabel";
            helpLabel.Text = global::Resources.ManageDirectoryStrings.MailTipHelp;

            // Called last, so the edit button comes after the help note.
            AddEditButton();
        }

        /// <summary>
        /// Rejects a null builder, then appends "mailTipViewer" after the classes the base adds.
        /// </summary>
        protected override void BuildCssClass(System.Text.StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
                throw new ArgumentNullException("cssClassBuilder");

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
        }

        #endregion ExchangeParametersViewer overrides
    }
}
