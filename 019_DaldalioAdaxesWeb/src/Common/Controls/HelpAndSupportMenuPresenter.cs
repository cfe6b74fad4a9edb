/*
 * Sets up a menu's help and support links from the web interface configuration section when the
 * view raises Init. Each link is shown or hidden according to its config element. The separator is
 * hidden unless both links are visible, and the whole view is hidden when neither is. InitView and
 * HideView are virtual, so subclasses can add setup and change what hiding does.
 */
#region

using System;

using Daldalio.Adaxes.Web.Configuration;

#endregion

namespace Daldalio.Adaxes.Web.Common.Controls
{
    public class HelpAndSupportMenuPresenter : Presenter<HelpAndSupportMenuPresenter._IHelpAndSupportMenu>
    {
        private WebInterfaceSection configSection;

        /// <summary>
        /// The public constructor uses the shared read-only configuration; the internal one accepts
        /// another section.
        /// </summary>
        public HelpAndSupportMenuPresenter(_IHelpAndSupportMenu view)
            : this(view, WebInterfaceSection.ReadOnlyInstance)
        {
        }


        internal HelpAndSupportMenuPresenter(_IHelpAndSupportMenu view, WebInterfaceSection configSection)
            : base(view)
        {
            this.configSection = configSection;

            // Setup waits for the view's Init event; the constructor itself reads no
            // configuration.
            View.Init += View_Init;
        }


        public interface _IHelpAndSupportMenu : IView2
        {
            IHyperLink HelpLink { get; }
            IHyperLink SupportLink { get; }
            ILiteral HelpSupportLinksSeparator { get; }
        }


        protected virtual void InitView()
        {
            InitLink(View.HelpLink, configSection.HelpLink);
            InitLink(View.SupportLink, configSection.SupportLink);

            // Checked after both links are set up, because the separator depends on the final
            // visibility of both.
            if (!View.HelpLink.Visible || !View.SupportLink.Visible)
                View.HelpSupportLinksSeparator.Visible = false;

            if (!View.HelpLink.Visible && !View.SupportLink.Visible)
                HideView();
        }


        protected virtual void HideView()
        {
            View.Visible = false;
        }


        /// <summary>
        /// Copies a config element onto a hyperlink when it is visible. Text and tooltip are
        /// resolved as resource strings, and the URL is used as given.
        /// </summary>
        private static void InitLink(IHyperLink hyperLink, LinkElement configElement)
        {
            if (configElement.Visible)
            {
                hyperLink.Visible = true;
                hyperLink.Text = ConfigurationHelper.GetResourceString(configElement.Text);
                hyperLink.NavigateUrl = configElement.Url;
                hyperLink.ToolTip = ConfigurationHelper.GetResourceString(configElement.AltText);

                // Target is set only when TargetBlank is on; otherwise it is left as the view had
                // it.
                if (configElement.TargetBlank)
                    hyperLink.Target = "_blank";
            }
            else
            {
                hyperLink.Visible = false;
            }
        }


        private void View_Init(object sender, EventArgs eventArgs)
        {
            InitView();
        }
    }
}
