/*
 * Sets up the master page for the signed-in user: menu items and personal links are shown or
 * hidden from the web interface configuration, and users without a directory object get a warning
 * instead of the personal panel. Load is the entry point and ends in InitPssPanel, which decides
 * the password self-service links and may open one of two prompt dialogs. Opening a dialog is
 * gated by CanPssDialogBeDisplayed, which reads a session flag and a per-user date cookie that
 * MarkPssDialogAsDisplayed writes. The click handlers act on the user's object and then redirect
 * to the current URL. SetStartPage stores the current page as the user's start page.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.PasswordSelfService;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.MasterPages
{
	public sealed class SkeletonMasterPagePresenter : AuthenticatedUserPresenter<ISkeletonMasterPage>
	{
		/// <summary>
		/// Session key; its value DialogDisplayedVal means a PSS dialog was already shown in this
		/// session. CanPssDialogBeDisplayed reads it and MarkPssDialogAsDisplayed sets it.
		/// </summary>
		internal const string PssDialogShownKey = "PssDlgShown";
		internal const string DialogDisplayedVal = "1";

		/// <summary>
		/// Cookie name. The cookie holds one subkey per user name, storing when the dialog was last
		/// shown; it is used by the once-a-day prompt frequency.
		/// </summary>
		const string PssDialogShownTimeKey = "PssDlgShownTimeKey";

		readonly WebInterfaceSection configurationSection;

		/// <summary>
		/// Uses the read-only configuration instance. The internal overload lets a caller pass a
		/// different section.
		/// </summary>
		public SkeletonMasterPagePresenter(ISkeletonMasterPage view) : this(view, WebInterfaceSection.ReadOnlyInstance) { }

		internal SkeletonMasterPagePresenter(ISkeletonMasterPage view, WebInterfaceSection configurationSection) : base(view)
		{
			this.configurationSection = configurationSection;
		}

		public void Load()
		{
			View.LogoImage.Visible = configurationSection.BrandableUIElement.DisplayLogo;
			View.QuickSearchPanelVisible = configurationSection.SearchComponent.Enabled;
			View.SearchMenuItemVisible = configurationSection.SearchComponent.Enabled;
			View.HomeMenuItemVisible = configurationSection.HomeComponent.Enabled;
			View.ReportsMenuItemVisible = configurationSection.ReportsComponent.Enabled;
			View.FavoritesMenuItemVisible = configurationSection.MyFavoritesComponent.Enabled;
			View.BasketMenuItemVisible = configurationSection.BasketComponent.Enabled;

			// A null DirectoryObjectInfo sends the user to the else branch, which hides the
			// personal panel and favorites and shows a warning instead.
			if (CurrentUserInfo.DirectoryObjectInfo != null)
			{
				View.IsMyPanelVisible = true;

				View.MyFavoritesLinkVisible = configurationSection.MyFavoritesComponent.Enabled;
				View.MyPropertiesLinkVisible = configurationSection.MyPropertiesComponent.Enabled;
				View.MyTeamLinkVisible = configurationSection.MyTeamComponent.Enabled;
				View.MyDepartmentLinkVisible = configurationSection.MyDepartmentComponent.Enabled;
				View.MyManagedObjectsLinkVisible = configurationSection.MyManagedObjectsComponent.Enabled;
				if (configurationSection.ApprovalsComponent.Enabled)
				{
					View.FetchingPendingApprovalsEnabled = true;
					View.MyApprovalsLinkVisible = true;
					View.MyRequestsLinkVisible = true;
					// The pending count is the length of the array returned for the pending state.
					// The cast assumes the call returns object[].
					View.DisplayMyPendingRequestCount(
						((object[])CurrentUserInfo.AdmObject.GetRequestsForApproval(
						ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING)).Length);
				}
				else
				{
					View.FetchingPendingApprovalsEnabled = false;
					View.MyApprovalsLinkVisible = false;
					View.MyRequestsLinkVisible = false;
				}
				View.MySettingsLinkVisible = configurationSection.MySettingsComponent.Enabled;
			}
			else
			{
				// Only the normalized domain name from the parsed user name is used, in the two
				// guest messages.
				PrincipalCracker unameParser = new PrincipalCracker(View.Context.CurrentUser.Name);
				View.FetchingPendingApprovalsEnabled = false;
				View.IsMyPanelVisible = false;
				View.FavoritesMenuItemVisible = false;
				if (CurrentUserInfo.IsUserFromUnmanagedDomain)
				{
					// Service administrators from an unmanaged domain get a different message
					// template than other guests.
					if (CurrentUserInfo.IsServiceAdministrator(View.Context))
					{
						string message = string.Format(CultureInfo.CurrentCulture,
							Strings.GuestAdminInfoTempltate, unameParser.NormalizedDomainName);
						View.ShowWarning(message);
					}
					else
					{
						string message = string.Format(CultureInfo.CurrentCulture,
							Strings.GuestInfoTemplate, unameParser.NormalizedDomainName);
						View.ShowWarning(message);
					}
				}
				else
				{
					View.ShowWarning(Strings.InvisibleUserWarningMessage);
				}
			}

			// Runs for both branches above. InitPssPanel hides the panel itself when PSS does not
			// apply.
			InitPssPanel();
		}

		void InitPssPanel()
		{
			if (!configurationSection.PasswordSelfServiceComponent.Enabled)
			{
				View.PssPanel.Visible = false;
				return;
			}
			PssUserInfo userInfo = CurrentUserInfo.PssUserInfo;
			if (userInfo == null)
			{
				View.PssPanel.Visible = false;
				return;
			}
			View.PssPanel.Visible = true;
			View.PssEnrollLink.NavigateUrl = UrlBuilder.BuildUrl(
				"~/PssEnroll.aspx", "ReturnUrl", View.Context.Request.RawUrl);
			View.PssEnrollDialog.Visible = false;
			// The OK handlers are subscribed only past the two early returns above. If the
			// component is disabled or PssUserInfo is null, dialog clicks have no handler here.
			View.PssEnrollDialog.OkClick += PssEnrollDialog_OkClick;
			View.PssSpecifyPropertyDialog.Visible = false;
			View.PssSpecifyPropertyDialog.OkClick += PssSpecifyPropertyDialog_OkClick;

			bool showSpecifyPropertyMobile = false;
			bool showSpecifyPropertyEmail = false;
			IAdmPasswordSelfServiceEnrollmentParameters2 displayedParameters;
			// For an enrolled user the links come from configuration. Any property prompt is based
			// on EnrollmentPolicyParameters, not the effective policy.
			if (CurrentUserInfo.PssUserInfo.IsEnrolled)
			{
				View.PssLinksPanel.Visible = true;
				// Re-enroll is offered only when configuration allows it and the effective policy
				// still uses questions and answers.
				if (configurationSection.PasswordSelfServiceComponent.ShowReenrollLink
					&& userInfo.EffectivePolicyParameters != null
					&& userInfo.EffectivePolicyParameters.QuestionsAndAnswersEnabled)
				{
					View.PssEnrollPanel.Visible = true;
					View.PssEnrollLink.Text = Strings.Reenroll;
				}
				else
				{
					View.PssEnrollPanel.Visible = false;
				}
				View.PssDisenrollPanel.Visible = configurationSection.PasswordSelfServiceComponent.ShowDisenrollLink;
				View.PssDisenrollLinkButton.Text = Strings.Disenroll;
				View.PssDisenrollLinkButton.Click += PssDisenrollLinkButton_Click;
				// Client-side confirmation. If the user cancels confirm, the click returns false
				// and the postback does not happen.
				View.PssDisenrollLinkButton.OnClientClick = string.Format(
					CultureInfo.InvariantCulture, "return confirm(\"{0}\");",
					JavaScriptUtils.EscapeString(Strings.DisenrollConfirm, false));

				displayedParameters = userInfo.EnrollmentPolicyParameters;

				if (displayedParameters != null)
				{
					// SMS is checked before email, so at most one property prompt is prepared.
					if (displayedParameters.SmsVerificationEnabled)
					{
						showSpecifyPropertyMobile = true;
					}
					else if (displayedParameters.EmailVerificationEnabled)
					{
						showSpecifyPropertyEmail = true;
					}
				}
			}
			else
			{
				// For a user who is not enrolled, a null effective policy hides the whole panel
				// and skips all dialogs.
				displayedParameters = userInfo.EffectivePolicyParameters;
				if (displayedParameters != null)
				{
					// A questions-and-answers policy leads to the enroll dialog. A policy without
					// it shows no links and may instead ask for a mobile number or email.
					if (displayedParameters.QuestionsAndAnswersEnabled)
					{
						View.PssLinksPanel.Visible = true;
						View.PssEnrollPanel.Visible = configurationSection.PasswordSelfServiceComponent.ShowEnrollLink;
						View.PssEnrollLink.Text = Strings.Enroll;
						View.PssDisenrollPanel.Visible = false;
						ShowPssEnrollDialog();
					}
					else
					{
						View.PssLinksPanel.Visible = false;
						if (displayedParameters.SmsVerificationEnabled)
						{
							showSpecifyPropertyMobile = true;
						}
						else if (displayedParameters.EmailVerificationEnabled)
						{
							showSpecifyPropertyEmail = true;
						}
					}
				}
				else
				{
					View.PssPanel.Visible = false;
					return;
				}
			}
			// Overrides the earlier PssLinksPanel assignments. For example, a user who is not
			// enrolled, under a Q&A policy, with ShowEnrollLink false gets false here.
			View.PssLinksPanel.Visible = View.PssEnrollPanel.Visible || View.PssDisenrollPanel.Visible;

			if (showSpecifyPropertyMobile)
			{
				View.PssSpecifyPropertyDialog.Title = Strings.SpecifyMobileDlgTitle;
				View.PssSpecifyPropertyDialog.DescriptionHtml = Strings.SpecifyMobileDlgText;
				MobileNumberFormViewInitializer initializer
					= new MobileNumberFormViewInitializer((IAdmTop)CurrentUserInfo.AdmObject,
					displayedParameters, View.PssSpecifyPropertyDialog.FormView);
				try
				{
					// The dialog is opened only when TryAddField returns true under the combined
					// options. Otherwise the form stays as built and the dialog stays hidden.
					if (initializer.TryAddField(TryAddFieldOptions.AddIfOnlyFieldIsRequired
						| TryAddFieldOptions.AddIfOnlyPropertyIsEmpty))
					{
						ShowPssSpecifyPropertyDialog();
					}
				}
				catch (RequiredPropertyNotAllowedModifyException)
				{
					//user has no rights to modify a property
				}
			}
			else if (showSpecifyPropertyEmail)
			{
				View.PssSpecifyPropertyDialog.Title = Strings.SpecifyEmailDlgTitle;
				View.PssSpecifyPropertyDialog.DescriptionHtml = Strings.SpecifyEmailDlgText;
				EmailAddressFormViewInitializer initializer
					= new EmailAddressFormViewInitializer((IAdmTop)CurrentUserInfo.AdmObject,
					displayedParameters, View.PssSpecifyPropertyDialog.FormView);
				try
				{
					if (initializer.TryAddField(TryAddFieldOptions.AddIfOnlyFieldIsRequired
						| TryAddFieldOptions.AddIfOnlyPropertyIsEmpty))
					{
						ShowPssSpecifyPropertyDialog();
					}
				}
				catch (RequiredPropertyNotAllowedModifyException)
				{
					//user has no rights to modify the property
				}
			}
		}

		/// <summary>
		/// Shown only if CanPssDialogBeDisplayed allows it. Marking it afterwards blocks another
		/// prompt for the rest of the session.
		/// </summary>
		private void ShowPssEnrollDialog()
		{
			if (!CanPssDialogBeDisplayed())
			{
				return;
			}

			View.PssEnrollDialog.Visible = true;
			View.PssEnrollDialog.Open();
			MarkPssDialogAsDisplayed();
		}

		private void ShowPssSpecifyPropertyDialog()
		{
			if (!CanPssDialogBeDisplayed())
			{
				return;
			}

			View.PssSpecifyPropertyDialog.Visible = true;
			View.PssSpecifyPropertyDialog.Open();
			MarkPssDialogAsDisplayed();
		}

		/// <summary>
		/// Returns false in four cases: on the enrollment page itself, once the session flag is
		/// set, when prompting is disabled, or for OnceADay when the user's cookie entry is dated
		/// today. EveryTime and any other frequency value pass.
		/// </summary>
		private bool CanPssDialogBeDisplayed()
		{
			if (StringComparer.OrdinalIgnoreCase.Equals("~/PssEnroll.aspx",
				View.Context.Request.AppRelativeCurrentExecutionFilePath))
			{
				return false;
			}

			//if dialog is already displayed, or user is disabling immediately after
			//enrollment - don't display
			object dialogShown = View.Context.Session[PssDialogShownKey];
			if (dialogShown != null &&
				StringComparer.OrdinalIgnoreCase.Equals(DialogDisplayedVal, dialogShown as string))
			{
				return false;
			}

			//check configuration
			if (!configurationSection.PasswordSelfServiceComponent.UserPssPromptConfigEnabled)
			{
				return false;
			}
			switch (configurationSection.PasswordSelfServiceComponent.PromptUserToEnroll)
			{
				case UserPssPromptFrequency.EveryTime:
					break;
				case UserPssPromptFrequency.OnceADay:
					// Example: an entry written at 09:00 today parses to today's date, so the
					// method returns false. An entry from yesterday, an unparsable one, or a
					// missing cookie lets the dialog show. The comparison uses local time.
					HttpCookie datesCookie = View.Context.Request.Cookies.Get(PssDialogShownTimeKey);
					DateTime lastDate;
					if (datesCookie != null &&
						DateTime.TryParse(datesCookie.Values.Get(View.Context.CurrentUser.Name),
						CultureInfo.InvariantCulture, DateTimeStyles.None, out lastDate)
						&& DateTime.Today == lastDate.Date)
					{
						//the dialog has been displayed today, and we should display it not more than once a day
						return false;
					}

					break;
				default:
					break;
			}
			return true;
		}

		private void MarkPssDialogAsDisplayed()
		{
			// This session flag blocks further prompts in the session, whatever the configured
			// frequency.
			View.Context.Session[PssDialogShownKey] = DialogDisplayedVal;
			// The request cookie is reused when present, so other users' subkeys are kept. Only
			// the current user's entry is overwritten before the cookie is sent back in the
			// response.
			HttpCookie datesCookie = View.Context.Request.Cookies.Get(PssDialogShownTimeKey);
			if (datesCookie == null)
			{
				datesCookie = new HttpCookie(PssDialogShownTimeKey);
			}
			datesCookie.Values[View.Context.CurrentUser.Name] = DateTime.Now.ToString(CultureInfo.InvariantCulture);
			View.Context.Response.Cookies.Add(datesCookie);
		}

		/// <summary>
		/// Builds the app-relative path plus any query string. For example, "~/Default.aspx" with
		/// "a=1" becomes "~/Default.aspx?a=1". Only a COMException from saving becomes an error
		/// result; other exceptions propagate.
		/// </summary>
		public void SetStartPage()
		{
			StringBuilder startPageQuery = new StringBuilder();
			startPageQuery.Append(View.Context.Request.AppRelativeCurrentExecutionFilePath);
			if (View.Context.Request.QueryString.Count > 0)
			{
				startPageQuery.Append("?");
				startPageQuery.Append(View.Context.Request.QueryString.ToString());
			}
			UserUISettings userSettings = CurrentUserInfo.LoadUserSettings(View.Context);
			userSettings.StartPage = startPageQuery.ToString();
			OperationResult result;
			try
			{
				CurrentUserInfo.SaveUISettings(userSettings, View.Context);
				result = OperationResult.CreateSuccessOperationResult(null);
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				result = OperationResult.CreateErrorOperationResult(ex, null);
			}
			View.Page.DisplayResult(result);
		}

		void PssEnrollDialog_OkClick(object sender, EventArgs e)
		{
			// Passes the current raw URL as ReturnUrl so the enrollment page can send the user
			// back here.
			string redirectUrl = UrlBuilder.BuildUrl("~/PssEnroll.aspx",
				"ReturnUrl", View.Context.Request.RawUrl);
			View.Context.Response.Redirect(redirectUrl);
		}

		void PssSpecifyPropertyDialog_OkClick(object sender, EventArgs e)
		{
			// Writes the field values collected by the dialog's form view to the user's object.
			// The result is displayed, then the redirect reloads the same URL.
			var modifications = View.PssSpecifyPropertyDialog.FormView.GetModifications();
			string errorPropertyName;
			OperationResult result = AdsiHelper.ModifyObject((IAdmTop)CurrentUserInfo.AdmObject,
				modifications.Values, out errorPropertyName);
			View.Page.DisplayResult(result);
			View.Context.Response.Redirect(View.Context.Request.RawUrl);
		}

		void PssDisenrollLinkButton_Click(object sender, EventArgs args)
		{
			// Marks before disenrolling, even when PssUserInfo is null. The page reloaded by the
			// redirect then does not prompt the newly disenrolled user to enroll.
			MarkPssDialogAsDisplayed();
			if (CurrentUserInfo.PssUserInfo == null)
			{
				return;
			}
			OperationResult result = CurrentUserInfo.PssUserInfo.DisenrollUser();
			View.Page.DisplayResult(result);
			View.Context.Response.Redirect(View.Context.Request.RawUrl);
		}
	}
}
