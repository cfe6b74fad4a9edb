/*
 * Shows an Exchange properties viewer as one section of a directory object view.
 * PopulateSectionPane creates the viewer inside a content panel. InitSection, Configure,
 * MakeForPrintView and OnPreRender all use the viewer, so the pane must be populated before any of
 * them runs. The section title gets an extra label and a warning viewer for data validation
 * errors. The whole section is hidden when the viewer ends up invisible.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    using System;

    using global::Resources;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Common.Controls;
    using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
    using Daldalio.Adaxes.Web.Configuration.Exchange;
    using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange;
    using Daldalio.Adaxes.Web.UI.Common.Controls;
    using Daldalio.Adaxes.Web.Utils;

    public class ExchangePropertyViewSection : DirectoryObjectCustomSection
    {
        private const string AdditionalTitleCssClass = "exPropertiesSection-additionalTitle";
        private const string WarningViewerCssClass = "exPropertiesSection-warningViewer";
        private Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange.ExchangePropertiesControl viewer;
        private Panel sectionPaneContentPanel;
        #region TemplateControls
        private Label additionalTitle;
        #endregion


        public override void InitSection(DirectoryObjectInfo targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            // The cast throws InvalidCastException if the object passed in is not a
            // BoundDirectoryObjectInfo.
            viewer.TargetObject = (BoundDirectoryObjectInfo)targetObject;
        }

        public override void MakeForPrintView()
        {
            viewer.PrintView = true;
            // Print output clears the section title as well as switching the viewer to print view.
            Title = null;
        }

        public override void Configure(DirectoryObjectSectionElement configElement, DirectoryObjectTypeElementFacade objectTypeElementFacade)
        {
            #region Contract
            if (configElement == null)
            {
                throw new ArgumentNullException("configElement");
            }
            #endregion

            DirectoryObjectExchangeSectionElement exchSecCfg = configElement as DirectoryObjectExchangeSectionElement;
            
            // Any other element type returns early without calling base.Configure, which leaves
            // both the section and the viewer unconfigured.
            if (exchSecCfg == null)
            {
                return;
            }

            base.Configure(configElement, objectTypeElementFacade);
            viewer.ConfigurationElement = exchSecCfg;
        }

        protected override void PopulateSectionPane()
        {
            base.PopulateSectionPane();

            sectionPaneContentPanel = new Panel();
            sectionPaneContentPanel.ID = "sectionContentPanel";
            SectionPane.Controls.Add(sectionPaneContentPanel);
            sectionPaneContentPanel.CssClass = "pane-content";
            viewer = new ExchangePropertiesControl();
            sectionPaneContentPanel.Controls.Add(viewer);
            

            // The extender points at the section pane by its ID, but it is added to this section's
            // own controls rather than to the pane.
            SectionAdditionalTitleExtender additionalTitleExtender = new SectionAdditionalTitleExtender();
            additionalTitleExtender.TargetControlID = this.SectionPane.ID;
            this.Controls.Add(additionalTitleExtender);
        }

        protected override void PopulateTitleH2()
        {
            base.PopulateTitleH2();
            
            this.additionalTitle = new Label();

            TitleH2.Controls.Add(this.additionalTitle);
            this.additionalTitle.CssClass = ExchangePropertyViewSection.AdditionalTitleCssClass;

            // Sits in the title after the additional title label. Its tooltip is built as the
            // validation errors text, a period and a space, then the click-for-details text.
            ExchageMessageViewer warningViewer = new ExchageMessageViewer();
            TitleH2.Controls.Add(warningViewer);
            warningViewer.MessageType = ExchangeMessageType.Warning;
            warningViewer.ToolTip = string.Format("{0}. {1}", ManageDirectoryStrings.DataValidationErrors, ManageDirectoryStrings.ClickForDetails);
            warningViewer.DialogTitle = ManageDirectoryStrings.DataValidationErrors;
            warningViewer.CssClass = ExchangePropertyViewSection.WarningViewerCssClass;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Hiding works only one way: an invisible viewer hides the whole section, but a
            // visible viewer never makes a hidden section visible again.
            if (!viewer.Visible)
            {
                Visible = false;
            }

            base.OnPreRender(e);
        }
    }
}
