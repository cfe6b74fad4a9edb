/*
 * Shows the search page's navigation panel and marks the current search mode by replacing its link
 * with a plain label. SearchType holds that mode and needs to be set before pre-render, when
 * OnPreRender reads it. HideBrowseDirectoryControls hides the browse panel and tags the
 * alphabetical panel with the "last" class.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;

namespace Daldalio.Adaxes.Web.UI.Search.UserControls
{
    public class SearchNavigationPanel : NavigationPanelBase
    {
        private SearchType searchType;

        protected PanelWithoutID SimpleSearchPanel;
        protected HyperLink SimpleSearchLink;
        protected Label SimpleSearchLabel;

        protected PanelWithoutID AlphabetSearchPanel;
        protected HyperLink AlphabeticalSearchLink;
        protected Label AlphabeticalSearchLabel;

        protected PanelWithoutID BrowsePanel;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Simple and Quick both mark the simple-search entry as current. Any other value
            // leaves both links visible.
            switch (SearchType)
            {
                case SearchType.Simple:
                case SearchType.Quick:
                    SimpleSearchLink.Visible = false;
                    SimpleSearchLabel.Visible = true;
                    break;

                case SearchType.Alphabetical:
                    AlphabeticalSearchLink.Visible = false;
                    AlphabeticalSearchLabel.Visible = true;
                    break;
            }
        }

        protected override void HideBrowseDirectoryControls()
        {
            BrowsePanel.Visible = false;
            // With the browse panel hidden, the alphabetical panel takes the "last" class in
            // addition to its existing classes.
            AlphabetSearchPanel.CssClass = Web.Utils.HtmlUtils.AddCssClass(AlphabetSearchPanel.CssClass, "last");
        }

        /// <summary>
        /// OnPreRender reads this value, so set it before pre-render to choose which entry shows as
        /// a label.
        /// </summary>
        public SearchType SearchType
        {
            get { return searchType; }
            set { searchType = value; }
        }
    }
}
