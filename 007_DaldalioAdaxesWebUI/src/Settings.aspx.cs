/*
 * User settings page for language, start page and whether the execution log is shown after
 * successful operations. OnInit fills the start-page list with entries for enabled pages, wires
 * the save button and then calls Presenter.Init. OnLoad calls Presenter.Load, and a valid save
 * click calls Presenter.Save. One presenter instance, created lazily, gets this page as its
 * ISettingsPage view. The view's public properties map directly to the form controls.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Settings;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.Utils;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.ApprovalRequests.UserControls;

namespace Daldalio.Adaxes.Web.UI
{
	public class Settings : PageBase, ISettingsPage
	{
		/// <summary>
		/// Created on first use of Presenter and reused for Init, Load and Save within the request.
		/// </summary>
		private SettingsPagePresenter presenter;

		protected SimpleNavigationPanel Submenu;
		protected SimpleHeader HeaderCtrl;
		protected System.Web.UI.WebControls.DropDownList LanguageDropDownList;
		protected System.Web.UI.HtmlControls.HtmlTableRow StartPageRow;
		protected System.Web.UI.WebControls.DropDownList StartPageDropDownList;
		protected System.Web.UI.WebControls.CheckBox DoNotShowExecutionLogForSuccessOprationCheckBox;
		protected System.Web.UI.WebControls.Button SaveButton;

		public String CultureName
		{
			get { return LanguageDropDownList.SelectedValue; }
			set { LanguageDropDownList.SelectedValue = value; }
		}

		public Boolean DoNotShowExecutionLogForSuccessOperation
		{
			get { return DoNotShowExecutionLogForSuccessOprationCheckBox.Checked; }
			set { DoNotShowExecutionLogForSuccessOprationCheckBox.Checked = value; }
		}

		public String StartPage
		{
			get { return StartPageDropDownList.SelectedValue; }
			set
			{
				// Unknown values fall back to the empty value, which is the <Default> entry
				// whenever any start page is listed; setting ~/Other.aspx therefore selects
				// <Default>.
				System.Web.UI.WebControls.ListItem selectedItem =
					StartPageDropDownList.Items.FindByValue(value);
				if (selectedItem != null)
				{
					StartPageDropDownList.SelectedValue = selectedItem.Value;
				}
				else
				{
					StartPageDropDownList.SelectedValue = String.Empty;
				}
			}
		}

		/// <summary>
		/// Rebuilds the language list from scratch. An Auto entry with an empty value comes first,
		/// then one entry per culture, each showing its display name and holding its culture name
		/// (de-DE, for example). An empty collection leaves only Auto.
		/// </summary>
		public void DataBindUICulturesList(ICollection<CultureInfo> cultures)
		{
			if (cultures == null)
			{
				throw new ArgumentNullException("cultures");
			}

			// Clearing first keeps repeated binding from duplicating entries.
			LanguageDropDownList.Items.Clear();
			LanguageDropDownList.Items.Add(new
				System.Web.UI.WebControls.ListItem((String)this.GetLocalResourceObject("Auto"),
				String.Empty));

			foreach (CultureInfo culture in cultures)
			{
				System.Web.UI.WebControls.ListItem cultureItem =
					new System.Web.UI.WebControls.ListItem(culture.DisplayName, culture.Name);

				LanguageDropDownList.Items.Add(cultureItem);
			}
		}

		#region Protected methods

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			
			this.HeaderCtrl.SetIconUrl(CommonImages.BuildImageUrl("mysettings.big.png"));
			this.HeaderCtrl.Name = global::Resources.Strings.MySettings;
			this.HeaderCtrl.Description = (String)this.GetLocalResourceObject("SettingsDescription");


			// Each entry is added only if its page is enabled, so disabled pages never appear and
			// the list order follows the order of these checks.
			if (PageUrl.IsPageEnabled("~/Default.aspx"))
			{
				System.Web.UI.WebControls.ListItem homeItem = new System.Web.UI.WebControls.ListItem(
					global::Resources.Strings.Home, "~/Default.aspx");
				StartPageDropDownList.Items.Add(homeItem);
			}

			if (PageUrl.IsPageEnabled("~/SearchSimple.aspx"))
			{
				System.Web.UI.WebControls.ListItem searchItem = new System.Web.UI.WebControls.ListItem(
					global::Resources.Strings.Search, "~/SearchSimple.aspx");
				StartPageDropDownList.Items.Add(searchItem);
			}

			if (PageUrl.IsPageEnabled("~/ViewReport.aspx"))
			{
				System.Web.UI.WebControls.ListItem reportsItem = new System.Web.UI.WebControls.ListItem(
					global::Resources.Strings.Reports, "~/ViewReport.aspx");
				StartPageDropDownList.Items.Add(reportsItem);
			}

			if (PageUrl.IsPageEnabled("~/BasketPage.aspx"))
			{
				System.Web.UI.WebControls.ListItem basketItem = new System.Web.UI.WebControls.ListItem(
					global::Resources.Strings.Basket, "~/BasketPage.aspx");
				StartPageDropDownList.Items.Add(basketItem);
			}

			if (PageUrl.IsPageEnabled("~/Favorites.aspx"))
			{
				System.Web.UI.WebControls.ListItem favoritesItem = new System.Web.UI.WebControls.ListItem(
					global::Resources.Strings.MyFavorites, "~/Favorites.aspx");
				StartPageDropDownList.Items.Add(favoritesItem);
			}

			if (PageUrl.IsPageEnabled("~/MyProperties.aspx"))
			{
				System.Web.UI.WebControls.ListItem myPropertiesItem = new System.Web.UI.WebControls.ListItem(
					global::Resources.Strings.MyProperties, "~/MyProperties.aspx");
				StartPageDropDownList.Items.Add(myPropertiesItem);
			}

			if (PageUrl.IsPageEnabled("~/MyTeam.aspx"))
			{
				System.Web.UI.WebControls.ListItem myTeamItem = new System.Web.UI.WebControls.ListItem(
					global::Resources.Strings.MyTeam, "~/MyTeam.aspx");
				StartPageDropDownList.Items.Add(myTeamItem);
			}

			if (PageUrl.IsPageEnabled("~/MyDepartment.aspx"))
			{
				System.Web.UI.WebControls.ListItem myDepartmentItem = new System.Web.UI.WebControls.ListItem(
					global::Resources.Strings.MyDepartment, "~/MyDepartment.aspx");
				StartPageDropDownList.Items.Add(myDepartmentItem);
			}

			if (PageUrl.IsPageEnabled("~/MyManagedObjects.aspx"))
			{
				System.Web.UI.WebControls.ListItem myManagedObjectsItem = new System.Web.UI.WebControls.ListItem(
					global::Resources.Strings.MyManagedObjects, "~/MyManagedObjects.aspx");
				StartPageDropDownList.Items.Add(myManagedObjectsItem);
			}

			if (PageUrl.IsPageEnabled("~/Approvals.aspx"))
			{
				// One enabled Approvals page gives two entries that differ only in the type query
				// parameter: one for approvals and one for the user's own requests.
				System.Web.UI.WebControls.ListItem myApprovalRequestItem = new System.Web.UI.WebControls.ListItem(
					global::Resources.Strings.MyApprovals, UrlBuilder.BuildUrl("~/Approvals.aspx",
					"type",
					ApprovalRequestGridType.Approvals.ToString()));
				StartPageDropDownList.Items.Add(myApprovalRequestItem);

				System.Web.UI.WebControls.ListItem myRequestApprovalRequestItem = new System.Web.UI.WebControls.ListItem(
					global::Resources.Strings.MyRequests, UrlBuilder.BuildUrl("~/Approvals.aspx",
					"type",
					ApprovalRequestGridType.Requests.ToString()));
				StartPageDropDownList.Items.Add(myRequestApprovalRequestItem);
			}

			if (PageUrl.IsPageEnabled("~/Settings.aspx"))
			{
				System.Web.UI.WebControls.ListItem settingsItem = new System.Web.UI.WebControls.ListItem(
					global::Resources.Strings.MySettings, "~/Settings.aspx");
				StartPageDropDownList.Items.Add(settingsItem);
			}

			// With no enabled pages, the whole row is hidden and no default entry is added.
			// Otherwise an empty-valued <Default> entry goes first: for example <Default>, Home,
			// Search when only those two pages are enabled.
			if (StartPageDropDownList.Items.Count == 0)
			{
				StartPageRow.Visible = false;
			}
			else
			{
				StartPageDropDownList.Items.Insert(0, new System.Web.UI.WebControls.ListItem(
					String.Format("<{0}>", global::Resources.ManageDirectoryStrings.Default), String.Empty));
			}

			// Wired during init, before postback events are raised, so a click on this request
			// reaches SaveButton_Click.
			SaveButton.Click += new EventHandler(this.SaveButton_Click);

			// Runs last, after the start-page items exist, so any StartPage value the presenter
			// sets can match them.
			this.Presenter.Init();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Called on every request, including postbacks, after the base load.
			this.Presenter.Load();
		}
		#endregion

		#region Protected methods

		protected override bool IsPageComponentEnabled
		{
			get
			{
				return WebInterfaceSection.ReadOnlyInstance.MySettingsComponent.Enabled;
			}
		}

		protected override void BuildRequiredCssFilesCollection(
			ICollection<string> files)
		{
			if (files == null)
			{
				throw new ArgumentNullException("files");
			}

			base.BuildRequiredCssFilesCollection(files);

			files.Add("SettingsPage.css");
		}

		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			Title = String.Format(CultureInfo.CurrentCulture, global::Resources.Strings.TitleTemplate,
				global::Resources.Strings.MySettings);
			// The submenu name and save button text are localized together with the title.
			this.Submenu.Name = global::Resources.Strings.MySettings;

			SaveButton.Text = global::Resources.Strings.Save;
		}

		private SettingsPagePresenter Presenter
		{
			get
			{
				if (this.presenter == null)
				{
					this.presenter = new SettingsPagePresenter(this);
				}
				return this.presenter;
			}
		}

		private void SaveButton_Click(object sender, EventArgs e)
		{
			// A failed page validation skips the save entirely.
			if (!this.Page.IsValid)
			{
				return;
			}

			this.Presenter.Save();
		}

		public new Skeleton Master
		{
			get { return (Skeleton)base.Master; }
		}

		#endregion
	}
}
