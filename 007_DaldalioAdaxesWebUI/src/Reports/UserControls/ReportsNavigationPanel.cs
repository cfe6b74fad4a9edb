namespace Daldalio.Adaxes.Web.UI.Reports.UserControls
{
    using System;
    
    using Daldalio.Adaxes.Web.Configuration;
    using Daldalio.Adaxes.Web.UI.Common.Controls;
    using Daldalio.Adaxes.Web.UI.Common.UserControls;
    using Daldalio.Adaxes.Web.UI.Reports.Controls;

    /// <summary>
    /// Provides methods for manipulating a navigation panel, which represents the report menu and navigation items.
    /// </summary>
    public class ReportsNavigationPanel : NavigationPanelBase
    {
        /// <summary>
        /// A panel, containing the report menu.
        /// </summary>
        protected PanelWithoutID ReportMenuPanel;

        /// <summary>
        /// Raises the <see cref="M:Control.Load"/>
        /// event and initializes report menu within the <see cref="ReportMenuPanel"/>.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Tracks the last panel that was added, so the final menu item can get the "last" CSS
            // class once the loop has finished.
            PanelWithoutID lastMenuItem = null;

            foreach (ReportTypeElement type in WebInterfaceSection.ReadOnlyInstance.ReportsComponent.Reports)
            {
                // Report types with no visible report anywhere below them get no menu item at all.
                if (ContainsVisibleReports(type))
                {
                    PanelWithoutID panel = new PanelWithoutID();
                    lastMenuItem = panel;

                    panel.CssClass = "item itemWithRollupButton";
                    this.ReportMenuPanel.Controls.Add(panel);

                    ReportTypeRollupButton rollupButton = new ReportTypeRollupButton();
                    rollupButton.CssClass = "rollupButton linksRollupButton";
                    rollupButton.ReportTypeId = type.Id;
                    panel.Controls.Add(rollupButton);
                }
            }

            // Stays null when no report type is visible; in that case the menu is left empty and
            // no class is appended.
            if (lastMenuItem != null)
            {
                // appends report menu last item css class
                lastMenuItem.CssClass += " last";
            }
        }

        /// <summary>
        /// Hides Browse directory controls.
        /// </summary>
        protected override void HideBrowseDirectoryControls()
        {
            // nothing to do
        }

        /// <summary>
        /// Determines whether the specified report type contains visible reports.
        /// </summary>
        /// <param name="reportTypeElement">Type of the report.</param>
        /// <returns><c>true</c> if the report type contains at least one visible report; otherwise, <c>false</c>.</returns>
        private static bool ContainsVisibleReports(ReportTypeElement reportTypeElement)
        {
            // A report is only counted when its type, its subtype and the report itself are all
            // visible. A hidden parent hides every report beneath it.
            if (reportTypeElement.Visible == true)
            {
                foreach (ReportSubtypeElement subtype in reportTypeElement.Subtypes)
                {
                    if (subtype.Visible == true)
                    {
                        foreach (ReportElement report in subtype.Reports)
                        {
                            if (report.Visible == true)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
