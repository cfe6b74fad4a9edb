/*
 * Sign-in page in the simple master page, driven by SignInPagePresenter through the _ISignInPage
 * interface. The explicit interface members expose the panel, username box, example label,
 * validators, password box, forgot-password panel and link, brute-force protection control and
 * sign-in button as control abstractions, so the presenter works without the concrete web
 * controls. The page is always enabled, supplies no user culture, skips theme setup, and sets the
 * title and welcome text from one local resource.
 */
using System;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.Utils;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Authentication.Pages;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using System.Globalization;

namespace Daldalio.Adaxes.Web.UI
{
	public class SignInPage : ViewPageBase, SignInPagePresenter._ISignInPage
	{
		protected Panel SignInPanel;
		protected TextBox UsernameTextBox;
		protected Label UsernameExampleLbl;
		protected RequiredValidator UsernameRequiredValidator;
		/// <summary>
		/// The callout extenders and SFComponent are not exposed through _ISignInPage, so the
		/// presenter cannot reach them through that interface.
		/// </summary>
		protected ValidatorCalloutExtender UsernameRequiredValidatorEx;
		protected RegExpValidator UsernameRegexpValidator;
		protected ValidatorCalloutExtender UsernameRegexpValidatorEx;
		protected SecurePasswordBox PasswordTextBox;
		protected Panel ForgotPwdPnl;
		protected HyperLink ForgotPwdLink;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.BruteForceProtection.BruteForceProtectionControl BruteForceProtectionCtrl;
		protected Button SignInButton;
		protected FormSubmitComponent SFComponent;

		#region SignInPagePresenter._ISignInPage members

        Daldalio.Adaxes.Web.Common.Controls.IPanel SignInPagePresenter._ISignInPage.SignInPanel
		{
			get { return this.SignInPanel; }
		}

        Daldalio.Adaxes.Web.Common.Controls.ITextBox SignInPagePresenter._ISignInPage.UsernameTextBox
		{
			get { return this.UsernameTextBox; }
		}

        Daldalio.Adaxes.Web.Common.Controls.ILabel SignInPagePresenter._ISignInPage.UsernameExampleLabel
		{
			get { return this.UsernameExampleLbl; }
		}

        Daldalio.Adaxes.Web.Common.Controls.IRequiredValidator SignInPagePresenter._ISignInPage.UsernameRequiredValidator
		{
			get { return this.UsernameRequiredValidator; }
		}

        Daldalio.Adaxes.Web.Common.Controls.IRegExpValidator SignInPagePresenter._ISignInPage.UsernameRegExpValidator
		{
			get { return this.UsernameRegexpValidator; }
		}

        Daldalio.Adaxes.Web.Common.Controls.ITextBox SignInPagePresenter._ISignInPage.PasswordTextBox
		{
			// The secure password box is handed over as a plain ITextBox.
			get { return PasswordTextBox; }
		}

        Daldalio.Adaxes.Web.Common.Controls.IPanel SignInPagePresenter._ISignInPage.ForgotPasswordPanel
		{
			get { return this.ForgotPwdPnl; }
		}

        Daldalio.Adaxes.Web.Common.Controls.IHyperLink SignInPagePresenter._ISignInPage.ForgotPasswordLink
		{
			get { return this.ForgotPwdLink; }
		}

        Daldalio.Adaxes.Web.Common.Controls.BruteForceProtection.IBruteForceProtectionControl SignInPagePresenter._ISignInPage.BruteForceProtectionControl
		{
			get { return this.BruteForceProtectionCtrl; }
		}

        Daldalio.Adaxes.Web.Common.Controls.IButton SignInPagePresenter._ISignInPage.SignInButton
		{
			get { return this.SignInButton; }
		}

		#endregion

		protected override bool IsPageComponentEnabled
		{
			// Always enabled: no configuration switch turns the sign-in page off.
			get { return true; }
		}

		protected override CultureInfo CurrentUserCulture
		{
			get
			{
				// Returns null instead of a user-based culture; what culture then applies is left
				// to the base page.
				return null;
			}
		}

		#region Protected methods

		protected override void BuildRequiredCssFilesCollection(
			ICollection<string> files)
		{
			if (files == null)
			{
				throw new ArgumentNullException("files");
			}

			base.BuildRequiredCssFilesCollection(files);

			files.Add("SignIn.css");
		}

		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			// Title and welcome message share the WelcomeMessage local resource, so changing that
			// resource updates both.
			Title = (String)this.GetLocalResourceObject("WelcomeMessage");
			Master.WelcomeMessage = (String)this.GetLocalResourceObject("WelcomeMessage");
		}

		protected override void InitializeTheme()
		{
			// do nothing because SignIn page we don't need to set theme
		}

		#endregion

		#region Creating of the presenter

		protected override IPresenter CreatePresenter()
		{
			// The base page calls this factory, and the presenter gets this page as its view.
			return new SignInPagePresenter(this);
		}

		public new SimpleMasterPage Master
		{
			// The cast throws InvalidCastException under any other master, and
			// InitLocalizationResources uses this typed property to set the welcome message.
			get { return (SimpleMasterPage)base.Master; }
		}

		#endregion
	}
}
