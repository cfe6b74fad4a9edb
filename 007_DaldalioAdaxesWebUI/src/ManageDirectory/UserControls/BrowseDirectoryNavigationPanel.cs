/*
 * Shows a breadcrumb path for the browsed directory object, built from path items that the
 * presenter supplies. The presenter is created in the constructor and the repeater's binding
 * handler is attached in OnInit. OnLoad fetches and binds items only while the path panel is still
 * visible. Each bound item renders as an encoded link or, when it has no URL, as plain encoded
 * text. The last item gets bold styling and loses its trailing separator.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI.WebControls;

    using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
    using Daldalio.Adaxes.Web.UI.Common.Controls;
    using Daldalio.Adaxes.Web.UI.Common.UserControls;
    using Daldalio.Adaxes.Web.Utils;
    using Repeater = Daldalio.Adaxes.Web.UI.Common.Controls.Repeater;
    using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
    using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;

    /// <summary>
    /// UI provides displaying and browse directory navigation panel user control.
    /// </summary>
    /// <devdoc>
    /// Class is UI provides displaying and browse directory navigation panel user control.
    /// </devdoc>
    public class BrowseDirectoryNavigationPanel : NavigationPanelBase
    {
        private BrowseDirectoryNavigationPanelPresenter presenter;

        protected PanelWithoutID BrowseRollupButtonPanel;

        protected PanelWithoutID PathPanel;
        protected Repeater PathRepeater;

        public BrowseDirectoryNavigationPanel()
        {
            this.presenter = new BrowseDirectoryNavigationPanelPresenter(this);
        }

        /// <summary>
        /// Hides both the rollup button panel and the path panel. If this runs before OnLoad,
        /// hiding PathPanel also means the presenter is never asked for path items.
        /// </summary>
        protected override void HideBrowseDirectoryControls()
        {
            this.BrowseRollupButtonPanel.Visible = false;
            this.PathPanel.Visible = false;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.PathRepeater.ItemDataBound += new RepeaterItemEventHandler(this.PathRepeater_ItemDataBound);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (this.PathPanel.Visible)
            {
                IList<PathItem> items = this.presenter.GetPathItems();
                // An empty path hides the panel instead of rendering a repeater with nothing in
                // it; the early return skips data binding.
                if (items.Count == 0)
                {
                    this.PathPanel.Visible = false;
                    return;
                }

                this.PathRepeater.DataSource = items;
                this.PathRepeater.DataBind();
            }
        }

        private void PathRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            PathItem pathItem = e.Item.DataItem as PathItem;

            if (pathItem == null)
            {
                return;
            }

            HyperLink itemLink = (HyperLink)e.Item.FindControl("ItemLink");
            Label itemLabel = (Label)e.Item.FindControl("ItemLabel");

            // An item with a null or empty Url shows as a label, with the link hidden; otherwise
            // the label is hidden and the link carries the text and URL.
            if (string.IsNullOrEmpty(pathItem.Url))
            {
                itemLink.Visible = false;
                itemLabel.Text = HttpUtility.HtmlEncode(pathItem.Text);
            }
            else
            {
                itemLabel.Visible = false;
                itemLink.Text = HttpUtility.HtmlEncode(pathItem.Text);
                // Runs on the HTML-encoded text, after encoding, just before the URL is assigned.
                itemLink.Text = HtmlUtils.EnsureStringIsNotOnlySpaces(itemLink.Text);
                itemLink.NavigateUrl = pathItem.Url;
            }

            // for last element
            if (e.Item.ItemIndex == ((ICollection<PathItem>)this.PathRepeater.DataSource).Count - 1)
            {
                // Reached for the item whose index is the bound list's count minus one; with three
                // items, index 2 gets the bold class and its separator is hidden. The class is set
                // on the link even when the label is the visible control.
                itemLink.CssClass = "bold";
                e.Item.FindControl("SeparatorLabel").Visible = false;
            }
        }
    }
}
