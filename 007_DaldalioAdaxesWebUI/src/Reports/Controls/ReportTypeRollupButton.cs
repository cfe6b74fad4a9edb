/*
 * Rollup button for one configured report type. Its caption is the type's localized title. Its
 * content is a single flat list of links to every visible report in every visible subtype, with no
 * subtype headings. Both populate overrides call EnsureReportTypeElementLoaded, which reads the
 * configuration only once per instance and hides the button when the type is missing or not
 * visible. The button also hides itself when no visible report is found.
 */
using System;
using System.Text;

using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using System.Web.UI.HtmlControls;
using HyperLink = System.Web.UI.WebControls.HyperLink;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

namespace Daldalio.Adaxes.Web.UI.Reports.Controls
{
    public class ReportTypeRollupButton : RollupButton
    {
        private const string cssClass = "reportsRpBtn";

        #region Public Properties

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

        #endregion

        #region Overrides of RollupButton class

        /// <summary>
        /// The base class contributes its classes first, and reportsRpBtn is appended after them.
        /// </summary>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
        }

        protected override void PopulateCaptionPanel()
        {
            base.PopulateCaptionPanel();

            EnsureReportTypeElementLoaded();

            // With no loaded element, the caption stays as the base class left it.
            if (reportTypeElement == null)
            {
                return;
            }

            Caption = GlobalResourceRetriever.Instance.GetResource(reportTypeElement.TitleResourceKey);
         }

        protected override void PopulateContentPanel()
        {
            EnsureReportTypeElementLoaded();

            if (reportTypeElement == null)
            {
                return;
            }

            // The flag starts false and becomes true when the first visible report link is added.
            // If it is still false after both loops, the button is hidden.
            bool panelEmpty = false;
            Panel panel = new Panel();
            panel.CssClass = ContentPanelContentCssClass;
            ContentPanel.Controls.Add(panel);

            panel.Controls.Add(new LiteralControl("<ul>"));
            foreach (ReportSubtypeElement subtypeElement in reportTypeElement.Subtypes)
            {
                if (subtypeElement.Visible)
                {
                    foreach (ReportElement reportElement in subtypeElement.Reports)
                    {
                        if (reportElement.Visible)
                        {
                            panelEmpty = true;
                            panel.Controls.Add(new LiteralControl("<li>"));
                            HyperLink reportLink = ReportFactory.CreateReportLink(reportTypeElement, subtypeElement, reportElement);
                            panel.Controls.Add(reportLink);
                            panel.Controls.Add(new LiteralControl("</li>"));
                        }
                    }
                }
            }
            panel.Controls.Add(new LiteralControl("</ul>"));

            if (!panelEmpty)
            {
                Visible = false;
            }
        }

        #endregion

        /// <summary>
        /// The loaded flag is set before the checks, so a failed or hidden lookup is not repeated
        /// by the second populate call. In both failure cases reportTypeElement is left null, which
        /// is what the callers test.
        /// </summary>
        private void EnsureReportTypeElementLoaded()
        {
            if (reportTypeElementLoaded)
            {
                return;
            }
            reportTypeElement = WebInterfaceSection.ReadOnlyInstance.ReportsComponent.Reports.Get(ReportTypeId);
            reportTypeElementLoaded = true;

            if (reportTypeElement == null)
            {
                Visible = false;
                return;
            }

            if (!reportTypeElement.Visible)
            {
                reportTypeElement = null;
                Visible = false;
                return;
            }
        }

        #region Private Fields

        private ReportTypeElement reportTypeElement;
        private bool reportTypeElementLoaded;

        #endregion
    }
}
