/*
 * Renders one configured report type as a pane with a title header and, below it, one block per
 * visible subtype that lists links to that subtype's visible reports. CreateChildControls makes
 * the empty header and content panels. OnPreRender looks up the type by the ReportTypeId kept in
 * view state, then fills both panels. The control hides itself when the id is empty, when the type
 * is missing or not visible, or when no subtype yields a visible report.
 */
using System;

using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;
using System.Web.UI.HtmlControls;

namespace Daldalio.Adaxes.Web.UI.Reports.Controls
{
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ReportTypePanel : Panel, INamingContainer
    {
        #region Overrides of Control class

        /// <summary>
        /// Both panels are created once here and then filled at pre-render; AddTitleH1 calls
        /// EnsureChildControls first so headerPanel and contentPanel are never null when children
        /// are added.
        /// </summary>
        protected override void CreateChildControls()
        {
            headerPanel = new Panel();
            Controls.Add(headerPanel);
            headerPanel.CssClass = "pane-header";

            contentPanel = new Panel();
            Controls.Add(contentPanel);
            contentPanel.CssClass = "pane-content clear";
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (String.IsNullOrEmpty(ReportTypeId))
            {
                Visible = false;
                return;
            }
            // The lookup runs at pre-render, so a ReportTypeId assigned at any earlier point in
            // the page cycle, postback handlers included, is the one used.
            reportTypeElement = WebInterfaceSection.ReadOnlyInstance.ReportsComponent.Reports.Get(ReportTypeId);
            if (reportTypeElement == null || !reportTypeElement.Visible)
            {
                Visible = false;
                return;
            }

            AddTitleH1();

            foreach (ReportSubtypeElement subtypeElement in reportTypeElement.Subtypes)
            {
                AddSubtypePanel(subtypeElement);
            }
            // AddSubtypePanel sets containsVisibleReport only when it adds a link. A type whose
            // subtypes are all hidden, or hold only hidden reports, would show just its title, so
            // it is hidden here.
            if (!containsVisibleReport)
            {
                Visible = false;
            }
        }

        #endregion

        public string ReportTypeId
        {
            get
            {
                return ViewStateAccessor.GetValue("ReportTypeId", String.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("ReportTypeId", value);
            }
        }

        public string SubtypePanelCssClass
        {
            get
            {
                return ViewStateAccessor.GetValue("SubtypePanelCssClass", String.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("SubtypePanelCssClass", value);
            }
        }


        private ViewStateAccessor viewStateAccessor;
        /// <summary>
        /// Created on first use over this control's ViewState, so both string properties survive
        /// postbacks and default to an empty string when unset.
        /// </summary>
        private ViewStateAccessor ViewStateAccessor
        {
            get
            {
                if (viewStateAccessor == null)
                {
                    viewStateAccessor = new ViewStateAccessor(ViewState);
                }
                return viewStateAccessor;
            }
        }
        private bool containsVisibleReport;

        private void AddTitleH1()
        {
            EnsureChildControls();
            HtmlGenericControl title = new HtmlGenericControl("h2");
            title.Attributes["class"] = "pane-title";
            title.InnerText = GlobalResourceRetriever.Instance.GetResource(reportTypeElement.TitleResourceKey);
            headerPanel.Controls.Add(title);
        }

        private ReportTypeElement reportTypeElement;
        private Panel headerPanel;
        private Panel contentPanel;

        /// <summary>
        /// Builds an h3 title and a ul of li-wrapped report links. The block is attached to
        /// contentPanel only when at least one link was added. For example, a visible subtype with
        /// three hidden reports builds a panel that is simply dropped.
        /// </summary>
        private void AddSubtypePanel(ReportSubtypeElement reportSubtypeElement)
        {
            if (!reportSubtypeElement.Visible)
            {
                return;
            }

            Panel panel = new Panel();
            panel.CssClass = SubtypePanelCssClass;

            HtmlGenericControl title = new HtmlGenericControl("h3");
            title.InnerText = GlobalResourceRetriever.Instance.GetResource(reportSubtypeElement.TitleResourceKey);
            panel.Controls.Add(title);

            panel.Controls.Add(new LiteralControl("<ul>"));
            bool panelEmpty = true;
            foreach (ReportElement reportElement in reportSubtypeElement.Reports)
            {
                if (reportElement.Visible)
                {
                    containsVisibleReport = true;
                    panelEmpty = false;
                    panel.Controls.Add(new LiteralControl("<li>"));
                    HyperLink reportLink = ReportFactory.CreateReportLink(reportTypeElement, reportSubtypeElement, reportElement);
                    panel.Controls.Add(reportLink);
                    panel.Controls.Add(new LiteralControl("</li>"));
                }
            }
            panel.Controls.Add(new LiteralControl("</ul>"));

            if (!panelEmpty)
            {
                contentPanel.Controls.Add(panel);
            }
        }
    }
}
