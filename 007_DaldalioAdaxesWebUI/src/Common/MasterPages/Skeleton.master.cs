/*
 * Implements the skeleton master page as the view behind SkeletonMasterPagePresenter, which
 * receives this page in the constructor and is driven through the interface members. OnInit
 * configures SkeletonManager with the approvals page URL, CSS class and client IDs, and wires the
 * favorites tree and quick-search box to handlers that redirect to other pages. OnLoad runs
 * presenter.Load first, then builds the main menu from the five menu flags, shows MyPanel only if
 * at least one of its link panels is visible, and sets the approvals and requests link URLs.
 * Because of that order, anything set on this view during presenter.Load is reflected in the menu
 * and panels.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.ApprovalRequests.UserControls;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.MasterPages;
using Daldalio.Adaxes.Web.PasswordSelfService.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.Favorites.Controls;
using Daldalio.Adaxes.Web.UI.PasswordSelfService.Controls;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using UpdatePanel = Daldalio.Adaxes.Web.UI.Common.Controls.UpdatePanel;

namespace Daldalio.Adaxes.Web.UI.Common.MasterPages
{
    /// <summary>
    /// Represents the skeleton master page.
    /// </summary>
    public class Skeleton : BaseMasterPage, ISkeletonMasterPage
    {
        // private data
        private Daldalio.Adaxes.Web.Common.MasterPages.SkeletonMasterPagePresenter presenter;

        /// <summary>
        /// These flags are read only by InitMainMenu during OnLoad, so setting one later in the
        /// request does not change the menu already built. All start false, which gives an empty
        /// menu if nothing sets them.
        /// </summary>
        private bool favoritesMenuItemVisible;
        private bool homeMenuItemVisible;
        private bool reportsMenuItemVisible;
        private bool basketMenuItemVisible;
        private bool searchMenuItemVisible;

        public Skeleton() 
            : base()
        {
            // The presenter is created here rather than in a lifecycle handler, so it already
            // exists when OnLoad calls presenter.Load.
            presenter = new Daldalio.Adaxes.Web.Common.MasterPages.SkeletonMasterPagePresenter(this);
        }

        #region ISkeletonMasterPage Members

        public IImage LogoImage
        {
            get { return LogoImg; }
        }

        public bool FetchingPendingApprovalsEnabled
        {
            // The value lives on SkeletonManager, not on the page.
            get { return SkeletonManager.FetchingPendingApprovalsEnabled; }
            set { SkeletonManager.FetchingPendingApprovalsEnabled = value; }
        }

        public bool QuickSearchPanelVisible
        {
            get { return QuickSearch.Visible; }
            set { QuickSearch.Visible = value; }
        }

        /// <summary>
        /// The setter keeps the two panels mutually exclusive: true shows the content panel and
        /// hides the not-allowed panel, and false does the reverse. The getter reads only the
        /// content panel.
        /// </summary>
        public bool IsMyPanelVisible
        {
            get
            {
                return MyPanelContentPanel.Visible;
            }
            set
            {
                MyPanelContentPanel.Visible = value;
                MyPanelNotAllowedPanel.Visible = !value;
            }
        }

        /// <summary>
        /// This and the next four properties only store a flag; the matching menu item is added
        /// when InitMainMenu runs in OnLoad.
        /// </summary>
        public bool SearchMenuItemVisible
        {
            get
            {
                return searchMenuItemVisible;
            }
            set
            {
                searchMenuItemVisible = value;
            }
        }

        public bool HomeMenuItemVisible
        {
            get
            {
                return homeMenuItemVisible;
            }
            set
            {
                homeMenuItemVisible = value;
            }
        }

        public bool ReportsMenuItemVisible
        {
            get
            {
                return reportsMenuItemVisible;
            }
            set
            {
                reportsMenuItemVisible = value;
            }
        }

        public bool FavoritesMenuItemVisible
        {
            get
            {
                return favoritesMenuItemVisible;
            }
            set
            {
                favoritesMenuItemVisible = value;
            }
        }
        public bool BasketMenuItemVisible
        {
            get
            {
                return basketMenuItemVisible;
            }
            set
            {
                basketMenuItemVisible = value;
            }
        }

        /// <summary>
        /// Each link property toggles a wrapper panel. OnLoad hides the whole MyPanel when all
        /// eight of these panels are hidden.
        /// </summary>
        public bool MyFavoritesLinkVisible
        {
            get
            {
                return MyFavoritesPanel.Visible;
            }
            set
            {
                MyFavoritesPanel.Visible = value;
            }
        }

        public bool MyPropertiesLinkVisible
        {
            get
            {
                return MyPropertiesPanel.Visible;
            }
            set
            {
                MyPropertiesPanel.Visible = value;
            }
        }

        public string MyPropertiesLinkUrl
        {
            get
            {
                return MyPropertiesLink.NavigateUrl;
            }
            set
            {
                MyPropertiesLink.NavigateUrl = value;
            }
        }

        public bool MyTeamLinkVisible
        {
            get
            {
                return MyTeamPanel.Visible;
            }
            set
            {
                MyTeamPanel.Visible = value;
            }
        }

        public bool MyDepartmentLinkVisible
        {
            get
            {
                return MyDepartmentPanel.Visible;
            }
            set
            {
                MyDepartmentPanel.Visible = value;
            }
        }

        public bool MyManagedObjectsLinkVisible
        {
            get
            {
                return MyManagedObjectsPanel.Visible;
            }
            set
            {
                MyManagedObjectsPanel.Visible = value;
            }
        }

        public bool MyApprovalsLinkVisible
        {
            get
            {
                return MyApprovalsPanel.Visible;
            }
            set
            {
                MyApprovalsPanel.Visible = value;
            }
        }

        public bool MyRequestsLinkVisible
        {
            get
            {
                return MyRequestsPanel.Visible;
            }
            set
            {
                MyRequestsPanel.Visible = value;
            }
        }

        public bool MySettingsLinkVisible
        {
            get
            {
                return MySettingsPanel.Visible;
            }
            set
            {
                MySettingsPanel.Visible = value;
            }
        }

        /// <summary>
        /// The self-service controls are returned through interface types, so callers use them
        /// without the concrete control classes.
        /// </summary>
        public IPanel PssPanel
        {
            get { return PssPnl; }
        }

        public IPanel PssLinksPanel
        {
            get { return PssLinkPnl; }
        }

        public IPanel PssEnrollPanel
        {
            get { return PssEnrollPnl; }
        }

        public IHyperLink PssEnrollLink
        {
            get { return PssEnrollLnk; }
        }

        public IPanel PssDisenrollPanel
        {
            get { return PssDisenrollPnl; }
        }

        public ILinkButton PssDisenrollLinkButton
        {
            get { return PssDinenrollLBtn; }
        }

        public IDialog PssEnrollDialog
        {
            get { return PssEnrollDlg; }
        }

        public ISpecifyPropertyDialog PssSpecifyPropertyDialog
        {
            get { return PssSPropDlg; }
        }

        /// <summary>
        /// A negative count throws. Zero clears the link's CSS class and hides the label with
        /// display:none. Because the label still renders, its client ID, passed to SkeletonManager
        /// in OnInit, stays present in the page. A positive count bolds the link, clears the
        /// display style and formats the count into BracketsTemplate using the current culture.
        /// </summary>
        public void DisplayMyPendingRequestCount(int count)
        {
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");

            if (count == 0)
            {
                MyRequestsLink.CssClass = String.Empty;
                MyRequestsCountLabel.Style[HtmlTextWriterStyle.Display] = "none";
            }
            else
            {
                MyRequestsLink.CssClass = "bold";
                MyRequestsCountLabel.Style[HtmlTextWriterStyle.Display] = String.Empty;
                MyRequestsCountLabel.Text = String.Format(CultureInfo.CurrentCulture,
                    global::Resources.Strings.BracketsTemplate, count);
            }
        }

        /// <summary>
        /// Nothing in this class hides the warning panel again, so once shown it stays visible for
        /// the rest of the request.
        /// </summary>
        public void ShowWarning(string message)
        {
            WarningPanel.Visible = true;
            WarningLabel.Text = message;
        }

        // Protected data

        protected System.Web.UI.HtmlControls.HtmlForm MainForm;
        protected System.Web.UI.ScriptManager SManager;
        /// <summary>
        /// Backs both MasterPageManager and FetchingPendingApprovalsEnabled.
        /// </summary>
        protected SkeletonMasterManager SkeletonManager;
        protected Panel WarningPanel;
        protected Label WarningLabel;
        protected Daldalio.Adaxes.Web.UI.Common.Controls.Image LogoImg;
        /// <summary>
        /// Its Items collection is replaced on every load by InitMainMenu.
        /// </summary>
        protected MainMenu MainMenu;
        /// <summary>
        /// Exposed as SubmenuPlaceHolder, while C1 is exposed as ContentPlaceHolder.
        /// </summary>
        protected ContentPlaceHolder SM;
        protected UpdatePanel InfoMessageUpdatePanel;
        protected OperationResultViewer ORViewer;
        protected ContentPlaceHolder C1;
        protected Panel QuickSearch;
        protected ExtendedTextBox QuickSearchTBox;
        protected PanelWithoutID MyPanel;
        protected Localize MyPanelLocalize;
        protected Panel MyPanelContentPanel;
        protected PanelWithoutID MyFavoritesPanel;
        protected FavoritesRollupButton FRBtn;
        protected PanelWithoutID MyPropertiesPanel;
        protected System.Web.UI.WebControls.HyperLink MyPropertiesLink;
        protected PanelWithoutID MyTeamPanel;
        protected PanelWithoutID MyDepartmentPanel;
        protected PanelWithoutID MyManagedObjectsPanel;
        protected PanelWithoutID MyApprovalsPanel;
        protected System.Web.UI.WebControls.HyperLink MyApprovalsLink;
        protected Label MyApprovalsCountLabel;
        protected PanelWithoutID MyRequestsPanel;
        protected System.Web.UI.WebControls.HyperLink MyRequestsLink;
        protected Label MyRequestsCountLabel;
        protected PanelWithoutID MySettingsPanel;
        protected Panel MyPanelNotAllowedPanel;
        protected PanelWithoutID PssPnl;
        protected PanelWithoutID PssLinkPnl;
        protected PanelWithoutID PssEnrollPnl;
        protected Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink PssEnrollLnk;
        protected PanelWithoutID PssDisenrollPnl;
        /// <summary>
        /// Exposed through the PssDisenrollLinkButton property.
        /// </summary>
        protected Daldalio.Adaxes.Web.UI.Common.Controls.LinkButton PssDinenrollLBtn;
        protected TemplateDialog PssEnrollDlg;
        protected SpecifyPropertyDialog PssSPropDlg;
        protected ServiceNoticeViewer NoticeViewer;
        protected Footer Footer;

        // Protected methods

        protected override Daldalio.Adaxes.Web.UI.Common.Controls.BaseMasterManager MasterPageManager
        {
            // These overrides hand BaseMasterPage the manager, result viewer and update panel it
            // works with.
            get { return SkeletonManager; }
        }

        protected override OperationResultViewer OperationResultViewer
        {
            get { return ORViewer; }
        }

        protected override System.Web.UI.UpdatePanel OperationResultUpdatePanel
        {
            get { return InfoMessageUpdatePanel; }
        }

        protected override void  OnInit(EventArgs e)
        {
            // The base initialization runs first. The manager settings that follow include client
            // IDs of the approvals and requests link and label controls.
            base.OnInit(e);
            SkeletonManager.ApprovalRequestsPageUrl = "~/Approvals.aspx";
            SkeletonManager.BoldCssClass = "bold";
            SkeletonManager.MyApprovalsLinkID = MyApprovalsLink.ClientID;
            SkeletonManager.MyApprovalsCountLabelID = MyApprovalsCountLabel.ClientID;
            SkeletonManager.MyRequestsLinkID = MyRequestsLink.ClientID;
            SkeletonManager.MyRequestsCountLabelID = MyRequestsCountLabel.ClientID;
            SkeletonManager.PendingApprovalsPanelID = "PendingApprovalsPanel";
            SkeletonManager.PendingApprovalsTextPanelID = "PendingApprovalsTextPanel";

            // Selecting a tree item posts back, and that postback raises TreeViewNodeSelected,
            // which is handled below.
            FavoritesRollupButton.TreeView.AutoPostBackOnItemSelect = true;
            FavoritesRollupButton.TreeView.CanContainerInitiatePostBack = false;
            FavoritesRollupButton.ManageFavorites += FavoritesRollupButton_ManageFavorites;
            FavoritesRollupButton.TreeViewNodeSelected += FavoritesRollupButton_TreeViewNodeSelected;

            QuickSearchTBox.CssClass = "searchExTBox";
            // The quick-search handler redirects only when the text box holds text.
            QuickSearchTBox.Command += QuickSearchTBox_Command;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Load runs before the menu and the MyPanel visibility are computed, so any values it
            // sets on this view are used by both.
            presenter.Load();
            InitMainMenu();
            // For example, if only MySettingsPanel is visible, MyPanel shows. If all eight are
            // hidden, MyPanel is hidden as a whole.
            MyPanel.Visible = MyFavoritesPanel.Visible
                || MyPropertiesPanel.Visible
                || MyTeamPanel.Visible
                || MyDepartmentPanel.Visible
                || MyManagedObjectsPanel.Visible
                || MyApprovalsPanel.Visible
                || MyRequestsPanel.Visible
                || MySettingsPanel.Visible;
            // Both links point to the same page and differ only in the type query value, which is
            // the enum name Approvals or Requests.
            MyApprovalsLink.NavigateUrl = UrlBuilder.BuildUrl(
                "~/Approvals.aspx",
                "type",
                ApprovalRequestGridType.Approvals.ToString());
            MyRequestsLink.NavigateUrl = UrlBuilder.BuildUrl(
                "~/Approvals.aspx",
                "type",
                ApprovalRequestGridType.Requests.ToString());
        }

        //private Methods
        private void InitMainMenu()
        {
            // A fresh collection is built on every load, and items are appended in a fixed order:
            // Home, Search, Reports, Favorites, Basket. For example, with only Home and Reports
            // set, the menu has two items in that order. Home, Favorites and Basket take their
            // text from the global Strings resources, while Search and Reports use this page's
            // local resources.
            MainMenu.Items = new Collection<MainMenuItem>();
            if (HomeMenuItemVisible)
            {
                MainMenuItem homeMenuItem = new MainMenuItem();
                homeMenuItem.Type = MainMenuItemType.Home;
                homeMenuItem.Url = "~/Default.aspx";
                homeMenuItem.Text = Strings.Home;
                MainMenu.Items.Add(homeMenuItem);
            }

            if (SearchMenuItemVisible)
            {
                MainMenuItem searchMenuItem = new MainMenuItem();
                searchMenuItem.Type = MainMenuItemType.Search;
                searchMenuItem.Url = "~/SearchSimple.aspx";
                searchMenuItem.Text = (string)GetLocalResourceObject("Search");
                MainMenu.Items.Add(searchMenuItem);
            }

            if (ReportsMenuItemVisible)
            {
                MainMenuItem reportsMenuItem = new MainMenuItem();
                reportsMenuItem.Type = MainMenuItemType.Reports;
                reportsMenuItem.Url = "~/ViewReport.aspx";
                reportsMenuItem.Text = (string)GetLocalResourceObject("Reports");
                MainMenu.Items.Add(reportsMenuItem);
            }

            if (FavoritesMenuItemVisible)
            {
                MainMenuItem favoritesItem = new MainMenuItem();
                favoritesItem.Type = MainMenuItemType.MyFavorites;
                favoritesItem.Url = "~/Favorites.aspx";
                favoritesItem.Text = Strings.MyFavorites;
                MainMenu.Items.Add(favoritesItem);
            }

            if (BasketMenuItemVisible)
            {
                MainMenuItem basketItem = new MainMenuItem();
                basketItem.Type = MainMenuItemType.Basket;
                basketItem.Url = "~/BasketPage.aspx";
                basketItem.Text = Strings.Basket;
                MainMenu.Items.Add(basketItem);
            }
        }

        private void FavoritesRollupButton_ManageFavorites(object sender, EventArgs e)
        {
            // Passing true ends the current response after the redirect.
            Response.Redirect("~/Favorites.aspx", true);
        }

        private void QuickSearchTBox_Command(object sender, EventArgs e)
        {
            // Null or empty text does nothing, and the postback continues normally.
            if (!string.IsNullOrEmpty(QuickSearchTBox.Text))
            {
                // Redirect to search page
                NameValueCollection queryString = new NameValueCollection();
                queryString.Add("quickSearch", QuickSearchTBox.Text);
                // The entered text becomes the quickSearch query value, and the built URL is
                // passed through GetSafeRedirectUrl before the redirect.
                string url = UrlBuilder.BuildUrl("~/SearchSimple.aspx", queryString);
                url = UrlBuilder.GetSafeRedirectUrl(url);
                Response.Redirect(url);
            }
        }

        private void FavoritesRollupButton_TreeViewNodeSelected(object sender, TreeViewNodeEventArgs e)
        {
            // The node's extra info is used as the object path. A null value means no redirect
            // happens.
            string path = e.NodeExtraInfo;
            if (path == null)
                return;

            // Redirect to the appropriate page in order to view the item
            string redirectUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", path);

            Response.Redirect(redirectUrl, true);
        }

        #endregion

        #region IControl Members

        /// <summary>
        /// These explicit interface events forward to the page's own Init, PreRender and Load
        /// events. Handlers added through IControl therefore run in the normal page lifecycle.
        /// </summary>
        event EventHandler IControl.Init
        {
            add
            {
                this.Init += value;
            }
            remove
            {
                this.Init -= value;
            }
        }

        event EventHandler IControl.PreRender
        {
            add
            {
                this.PreRender += value;
            }
            remove
            {
                this.PreRender -= value;
            }
        }

        event EventHandler IControl.Load
        {
            add
            {
                this.Load += value;
            }
            remove
            {
                this.Load -= value;
            }
        }

        #endregion

        public ContentPlaceHolder ContentPlaceHolder
        {
            get { return C1; }
        }
        
        /// <summary>
        /// OnInit uses this property to configure the tree and attach handlers.
        /// </summary>
        public FavoritesRollupButton FavoritesRollupButton
        {
            get { return FRBtn; }
        }

        /// <summary>
        /// Reads and writes MainMenu.SelectedType directly.
        /// </summary>
        public MainMenuItemType SelectedMainMenuItem
        {
            get
            {
                return MainMenu.SelectedType;
            }
            set
            {
                MainMenu.SelectedType = value;
            }
        }

        public ContentPlaceHolder SubmenuPlaceHolder
        {
            get { return SM; }
        }
    }
}
