/*
 * Main layout master page for both signed-in and guest users. Initialization builds the main menu
 * tabs, adding the favorites tab only for a user whose object was bound, and wires the sign-out,
 * favorites, quick-search and footer handlers. Loading then localizes the menu and personal-panel
 * links, which needs the menu built during init. When binding the current user failed, a guest
 * panel explains why and the personal panel is replaced by a not-allowed panel. Before rendering,
 * the page emits client script variables naming its approval links and count labels so
 * SkeletonMaster.js can update them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.ApprovalRequests;
using Daldalio.Adaxes.Web.Profile;
using Daldalio.Adaxes.Web.Security;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.UserControls;
using Daldalio.Adaxes.Web.UI.Utils;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI
{
	public partial class Skeleton : BaseMasterPage
	{
		#region Properties
		public Controls.MainMenuItemType SelectedMainMenuItem
		{
			get { return this.MainMenu.SelectedType; }
			set { this.MainMenu.SelectedType = value; }
		}

		public ContentPlaceHolder SubmenuPlaceHolder
		{
			get { return this.SM; }
		}

		public ContentPlaceHolder ContentPlaceHolder
		{
			get { return this.C1; }
		}

		public FavoritesRollupButton FavoritesRollupButton
		{
			get { return this.FRBtn; }
		}

		protected override OperationResultViewer OperationResultViewer
		{
			get { return this.ORViewer; }
		}

		protected override UpdatePanel OperationResultUpdatePanel
		{
			get { return this.InfoMessageUpdatePanel; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Negative counts are rejected. Zero clears the emphasis and hides the count label; any
		/// positive count bolds the link and shows the label, e.g. 3 is formatted through the
		/// brackets template as the label text.
		/// </summary>
		public void DisplayMyPendingRequestCount(int count)
		{
			if (count < 0)
				throw new ArgumentOutOfRangeException("count");

			if (count == 0)
			{
				// remove boldness from My pending requests linkbutton
				this.MyRequestsLink.CssClass = String.Empty;
				// hide count label
				this.MyRequestsCountLabel.Style[HtmlTextWriterStyle.Display] = "none";
				return;
			}

			// set boldness in My requests linkbutton
			this.MyRequestsLink.CssClass = "bold";
			// show and set value for count of pending requests label
			this.MyRequestsCountLabel.Style[HtmlTextWriterStyle.Display] = "";
			this.MyRequestsCountLabel.Text =
				String.Format(
					CultureInfo.CurrentCulture,
					Resources.Strings.BracketsTemplate,
					count);
		}

		/// <summary>
		/// The user name must be non-empty. A null ADS path gives plain welcome text; otherwise the
		/// name is rendered as a link to the user's object view page, with the path passed in the
		/// "path" query argument.
		/// </summary>
		public void SetCurrentUserInfo(string userName, string userAdsPath)
		{
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(userName, "userName");
			if (userAdsPath == null)
			{
				this.WelcomeLabel.Text = String.Format(
					CultureInfo.CurrentCulture,
					(string)this.GetLocalResourceObject("WelcomeUserTemplate"),
					userName);
			}
			else
			{
				string viewObjectUrl =
					UrlBuilder.BuildUrl(this.ResolveClientUrl("~/ViewObject.aspx"), "path", userAdsPath);
				this.WelcomeLabel.Text = String.Format(
					CultureInfo.CurrentCulture,
					(string)this.GetLocalResourceObject("WelcomeUserLinkTemplate"),
					viewObjectUrl,
					userName);
			}
		}

		/// <summary>
		/// Calls ExecutionContext.Create for the current HTTP context on every access, so each use
		/// in this class goes through that call.
		/// </summary>
		private ExecutionContext ExecutionContext
		{
			get { return ExecutionContext.Create(this.Context); }
		}
		#endregion

		#region Service private methods

		/// <summary>
		/// Runs from OnLoad after InitMainMenu has filled MainMenu.Items in OnInit; items of other
		/// types keep their text. Texts mix page-local resources and shared strings.
		/// </summary>
		private void InitLocalizationResources()
		{
			foreach (MainMenuItem item in this.MainMenu.Items)
			{
				if (item.Type == MainMenuItemType.Basket)
				{
					item.Text = (string)this.GetLocalResourceObject("Basket");
				}
				else if (item.Type == MainMenuItemType.MyFavorites)
				{
					item.Text = Resources.Strings.MyFavorites;
				}
				else if (item.Type == MainMenuItemType.Browsing)
				{
					item.Text = (string)this.GetLocalResourceObject("Browsing");
				}
				else if (item.Type == MainMenuItemType.Search)
				{
					item.Text = (string)this.GetLocalResourceObject("Search");
				}
				else if (item.Type == MainMenuItemType.Reports)
				{
					item.Text = (string)this.GetLocalResourceObject("Reports");
				}
			}

			this.MyPropertiesImage.AlternateText = (string)this.GetLocalResourceObject("MyProperties");
			this.MyPropertiesLink.Text = (string)this.GetLocalResourceObject("MyProperties");

			this.MyTeamImage.AlternateText = Resources.Strings.MyTeam;
			this.MyTeamLink.Text = Resources.Strings.MyTeam;

			this.MyDepartmentImage.AlternateText = Resources.Strings.MyDepartment;
			this.MyDepartmentLink.Text = Resources.Strings.MyDepartment;

			this.MyManagedObjectsImage.AlternateText = Resources.Strings.MyManagedObjects;
			this.MyManagedObjectsLink.Text = Resources.Strings.MyManagedObjects;

			this.MyApprovalsImage.AlternateText = (string)this.GetLocalResourceObject("MyApprovals");
			this.MyApprovalsLink.Text = (string)this.GetLocalResourceObject("MyApprovals");

			this.MyRequestsImage.AlternateText = (string)this.GetLocalResourceObject("MyRequests");
			this.MyRequestsLink.Text = (string)this.GetLocalResourceObject("MyRequests");

			this.SettingsImage.AlternateText = Resources.Strings.MySettings;
			this.SettingsLink.Text = Resources.Strings.MySettings;
		}

		/// <summary>
		/// Rebuilds the menu collection from scratch in the fixed tab order Search, Browsing,
		/// Reports, MyFavorites, Basket, where MyFavorites is added only when the user object was
		/// bound without failure.
		/// </summary>
		private void InitMainMenu()
		{
			this.MainMenu.Items = new Collection<MainMenuItem>();

			MainMenuItem menuItem;
			// A user counts as authenticated here only when binding reported no failure reason.
			bool userIsAuthenticated =
				this.ExecutionContext.CurrentUser.BindUserObjectFailureReason == BindCurrentUserFailureReason.NoFailureReason;

			menuItem = new MainMenuItem();
			menuItem.Type = MainMenuItemType.Search;
			menuItem.Url = "~/SearchSimple.aspx";
			menuItem.CssClass = "item";
			if (!userIsAuthenticated)
			{
				// set right position for "Search" tab
				menuItem.CssClass += " offsetItem";
			}
			this.MainMenu.Items.Add(menuItem);

			menuItem = new MainMenuItem();
			menuItem.Type = MainMenuItemType.Browsing;
			menuItem.Url = "~/Default.aspx";
			menuItem.CssClass = "item";
			this.MainMenu.Items.Add(menuItem);

			menuItem = new MainMenuItem();
			menuItem.Type = MainMenuItemType.Reports;
			menuItem.Url = "~/ViewReport.aspx";
			menuItem.CssClass = "item";
			this.MainMenu.Items.Add(menuItem);

			if (userIsAuthenticated)
			{
				menuItem = new MainMenuItem();
				menuItem.Type = MainMenuItemType.MyFavorites;
				menuItem.Url = "~/Favorites.aspx";
				menuItem.CssClass = "item";
				this.MainMenu.Items.Add(menuItem);
			}

			menuItem = new MainMenuItem();
			menuItem.Type = MainMenuItemType.Basket;
			menuItem.Url = "~/Basket.aspx";
			// Basket is always added last and carries the extra "last" class.
			menuItem.CssClass = "item last";
			this.MainMenu.Items.Add(menuItem);
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Handlers are attached during init so they are in place before postback events are
		/// raised.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			this.InitMainMenu();

			this.SingOutLinkButton.Click += new EventHandler(SingOutLinkButton_Click);
			this.FavoritesRollupButton.ManageFavorites += new EventHandler(FavoritesRollupButton_ManageFavorites);
			this.FavoritesRollupButton.SelectTreeViewNode += new EventHandler<SelectTreeViewNodeEventArgs>(FavoritesRollupButton_SelectTreeViewNode);
			this.GoButton.Click += new EventHandler(GoButton_Click);
			this.Footer.SetStartPageLinkClick += new EventHandler(Footer_SetStartPageLinkClick);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.InitLocalizationResources();
			// The loading image path is built from the page's current theme folder.
			this.SearchFormSubmitComponent.LoadingIconUrl = "~/App_Themes/" + this.Page.Theme + "/Images/loading.gif";
			// Any failure reason means the user is treated as a guest.
			if (this.ExecutionContext.CurrentUser.BindUserObjectFailureReason != BindCurrentUserFailureReason.NoFailureReason)
			{
				string userName = this.ExecutionContext.CurrentUser.Identity.Name;
				PrincipalCracker cracker = new PrincipalCracker(userName);

				this.GuestInfoPanel.Visible = true;
				// Only the not-installed and incorrect-settings cases relabel the sign-out button;
				// a reason not listed here leaves the guest label text unchanged.
				switch (this.ExecutionContext.CurrentUser.BindUserObjectFailureReason)
				{
					case BindCurrentUserFailureReason.AdaxesNotInstalled:
					case BindCurrentUserFailureReason.IncorrectSettings:
						this.GuestInfoLabel.Text = String.Format(
							CultureInfo.CurrentCulture,
							(string)this.GetLocalResourceObject("GuestInfoTemplate"),
							cracker.NormalizedDomainName);
						this.SingOutLinkButton.Text = (string)this.GetLocalResourceObject("SignInAnotherUser");
						break;
					case BindCurrentUserFailureReason.NoUserObject:
						this.GuestInfoLabel.Text = String.Format(
							CultureInfo.CurrentCulture,
							(string)this.GetLocalResourceObject("GuestAdminInfoTempltate"),
							cracker.NormalizedDomainName);
						break;
					case BindCurrentUserFailureReason.WrongPermissions:
						this.GuestInfoLabel.Text = ((string)this.GetLocalResourceObject("InvisibleUserInfo"));
						break;
				}

				// Guests see the not-allowed panel instead of the personal links panel.
				this.MyPanelContantPanel.Visible = false;
				this.MyPanelNotAllowedPanel.Visible = true;
			}
			else
			{
				// For a bound user, the personal links point at the user's own object and at the
				// two approval grid views, chosen by the "type" argument.
				this.MyPropertiesLink.NavigateUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx",
					"path", this.ExecutionContext.CurrentUser.AdsPath);
				this.MyApprovalsLink.NavigateUrl = UrlBuilder.BuildUrl("~/Approvals.aspx",
					"type", ApprovalRequestGridType.ApprovalsToMe.ToString());
				this.MyRequestsLink.NavigateUrl = UrlBuilder.BuildUrl("~/Approvals.aspx",
					"type", ApprovalRequestGridType.MyRequests.ToString());
			}

			this.HelpLink.NavigateUrl = "~/Help/default.htm";
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The script reference is added during prerender on every request and reads the
			// variables registered below.
			this.ScriptManager.Scripts.Add(new ScriptReference("~/ClientSide/SkeletonMaster.js"));

			StringBuilder scriptText = new StringBuilder();
			// A null user object marks the client as a guest.
			scriptText.AppendFormat("var skeletonIsCurrentUserGuest = {0};",
				(ExecutionContext.Create(this.Context).CurrentUser.AdmObject == null ? "true" : "false"));
			scriptText.Append("var skeletonBoldCssClass = 'bold';");
			// URLs and resource strings pass through EscapeString before being placed inside
			// single-quoted script literals.
			scriptText.AppendFormat("var skeletonApprovalRequestsPage = '{0}';",
				JavaScriptUtils.EscapeString(this.ResolveUrl("~/Approvals.aspx"), false));
			scriptText.AppendFormat("var skeletonServicePath = '{0}';",
				JavaScriptUtils.EscapeString(this.ResolveUrl("~/GatewayService.asmx"), false));
			scriptText.AppendFormat("var skeletonStringsOneRequestIsWaiting = '{0}';",
				JavaScriptUtils.EscapeString((string)this.GetLocalResourceObject("OneRequestIsWaitingTemplate"), false));
			scriptText.AppendFormat("var skeletonStringsSomeRequestsAreWaiting = '{0}';",
				JavaScriptUtils.EscapeString((string)this.GetLocalResourceObject("SomeRequestsAreWatingTemplate"), false));
			// register identifiers of controls which needed to update
			scriptText.AppendFormat("var skeletonMyApprovalsLinkID = '{0}';",
				this.MyApprovalsLink.ClientID);
			scriptText.AppendFormat("var skeletonMyApprovalsCountLabelID = '{0}';",
				this.MyApprovalsCountLabel.ClientID);
			scriptText.AppendFormat("var skeletonMyRequestsLinkID = '{0}';",
				this.MyRequestsLink.ClientID);
			scriptText.AppendFormat("var skeletonMyRequestsCountLabelID = '{0}';",
				this.MyRequestsCountLabel.ClientID);
			// The block is registered under a fixed key for this type, and the final true asks
			// ScriptManager to wrap it in script tags.
			System.Web.UI.ScriptManager.RegisterClientScriptBlock(this.Page, this.GetType(),
				"SkeletonMasterPage", scriptText.ToString(), true);
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// Static because it only calls the shared log-off helper.
		/// </summary>
		private static void SingOutLinkButton_Click(object sender, EventArgs e)
		{
			AuthenticationUtils.LogOff();
		}

		private void FavoritesRollupButton_ManageFavorites(object sender, EventArgs e)
		{
			// Passing true ends the current response after the redirect.
			this.Response.Redirect("~/Favorites.aspx", true);
		}

		private void FavoritesRollupButton_SelectTreeViewNode(
			object sender,
			SelectTreeViewNodeEventArgs e)
		{
			// Nodes without favorite object info are ignored; otherwise the browser is sent to
			// that object's view page, with its path in the "path" argument.
			FavoriteObjectExtraInfo extraInfo = e.SelectedNodeInfo.ExtraInfo as FavoriteObjectExtraInfo;
			if (extraInfo == null)
				return;
			if (extraInfo.ObjectInfo == null)
				return;
			string url = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", extraInfo.ObjectInfo.Path.ToString());
			this.Response.Redirect(url, true);
		}

		private void GoButton_Click(object sender, EventArgs e)
		{
			// Nothing happens when page validation fails or the extender reports the search box
			// unchanged; otherwise the typed text goes to the search page as the quickSearch
			// argument.
			if (!this.Page.IsValid)
				return;

			if (this.QuickSearchTextBoxEx.TextBoxWasChanged)
			{
				Dictionary<string, string> args = new Dictionary<string, string>();
				args.Add("quickSearch", this.QuickSearchTextBox.Text);
				this.Response.Redirect(UrlBuilder.BuildUrl("~/SearchSimple.aspx", args), true);
			}
		}

		private void Footer_SetStartPageLinkClick(object sender, EventArgs e)
		{
			// Builds the app-relative path plus the raw query string. For example,
			// "~/ViewObject.aspx" with query "path=X" becomes "~/ViewObject.aspx?path=X", and
			// without a query string no "?" is appended.
			StringBuilder startPage = new StringBuilder();
			startPage.Append(this.Request.AppRelativeCurrentExecutionFilePath);
			if (this.Request.QueryString.Count > 0)
			{
				startPage.Append("?");
				startPage.Append(this.Request.QueryString);
			}

			// The start page is stored in the user's UI settings, saved, and the save result is
			// shown through the base page's result display.
			this.ExecutionContext.CurrentUser.UISettings.StartPage = startPage.ToString();

			OperationResult opRes = this.ExecutionContext.CurrentUser.SaveCurrentUserUISettings();
			this.DisplayResult(opRes);
		}
		#endregion
	}
}
