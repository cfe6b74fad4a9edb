/*
 * Change-password page that exposes its text boxes, validators, brute-force protection control and
 * button to a presenter through IChangePasswordPage. On load it prefills the old password when the
 * query string carries one, and shows the configured custom message only when it is non-empty. The
 * page always reports itself enabled, adds its own stylesheet after the inherited ones, and builds
 * its title from a shared template and a local resource.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Web;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.BruteForceProtection;
using Daldalio.Adaxes.Web.Authentication.Pages;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Pages;

using Daldalio.Adaxes.Web.UI.Common.Controls.BruteForceProtection;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI
{
    public class ChangePassword : ViewPageBase, IChangePasswordPage
    {
        protected Common.Controls.Panel ChangePwdPanel;
        protected System.Web.UI.WebControls.Panel ChangePasswordMessagePanel;
        protected System.Web.UI.WebControls.Literal ChangePasswordMessage;
        protected Common.Controls.TextBox UsernameTextBox;
        protected Common.Controls.RequiredValidator UsernameRequiredValidator;
        protected Common.Controls.ValidatorCalloutExtender UsernameRequiredValidatorEx;
        protected Common.Controls.RegExpValidator UsernameRegexpValidator;
        protected Common.Controls.ValidatorCalloutExtender UsernameRegexpValidatorEx;
        protected Common.Controls.SecurePasswordBox OldPasswordTextBox;
        protected Common.Controls.CompareValidator PasswordCompareValidator;
        protected Common.Controls.ValidatorCalloutExtender PasswordCompareValidatorEx;
        protected Common.Controls.SecurePasswordBox NewPasswordTextBox;
        protected Common.Controls.SecurePasswordBox NewPasswordConfirmTextBox;
        protected Common.Controls.BruteForceProtection.BruteForceProtectionControl BruteForceProtectionCtrl;
        protected Common.Controls.Button ChangeButton;

        #region IChangePasswordPage implementation

        /// <summary>
        /// Implicitly public, unlike the other members, so this panel is also reachable as a
        /// property of the page itself; the other controls are visible only through the interface.
        /// </summary>
        public IPanel ChangePasswordPanel
        {
            get { return ChangePwdPanel; }
        }

        /// <summary>
        /// Explicit interface implementations: the presenter sees these controls as ITextBox, while
        /// page code keeps the concrete fields of the same names.
        /// </summary>
        ITextBox IChangePasswordPage.NewPasswordTextBox
        {
            get
            {
                return NewPasswordTextBox;
            }
        }

        ITextBox IChangePasswordPage.OldPasswordTextBox
        {
            get
            {
                return OldPasswordTextBox;
            }
        }

        ITextBox IChangePasswordPage.UsernameTextBox
        {
            get
            {
                return UsernameTextBox;
            }
        }

        IRequiredValidator IChangePasswordPage.UsernameRequiredValidator
        {
            get
            {
                return UsernameRequiredValidator;
            }
        }

        IRegExpValidator IChangePasswordPage.UsernameRegExpValidator
        {
            get
            {
                return UsernameRegexpValidator;
            }
        }

        IBruteForceProtectionControl IChangePasswordPage.BruteForceProtectionControl
        {
            get {
                return BruteForceProtectionCtrl;
            }
        }

        IButton IChangePasswordPage.ChangeButton
        {
            get
            {
                return ChangeButton;
            }
        }

        #endregion


        #region Overridden methods

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            // Request.QueryString returns null when the parameter is absent, so the attribute is
            // added only when present; an empty value still sets an empty value attribute.
            string password = Request.QueryString["password"];
            if (password != null)
            {
                OldPasswordTextBox.Attributes.Add("value", password);
            }

            // A null or empty message hides the panel; Text is assigned either way, and a hidden
            // panel's children are not rendered.
            string message = PasswordManagementInfo.Instance.ChangePasswordCustomMessage;
            this.ChangePasswordMessagePanel.Visible = !string.IsNullOrEmpty(message);
            this.ChangePasswordMessage.Text = message;
        }

        /// <summary>
        /// Gets a value indicating whether page component is enabled.
        /// </summary>
        protected override bool IsPageComponentEnabled
        {
            get
            {
            	// Change Password page could be accessed anonymous,
                // that's why we return true any way.
                return true;
            }
        }

        /// <summary>
        /// <para>When overridden in a derived class, builds a collection of CSS file names
        /// (without path, case sensitive) associated with the current class and
        /// its base classes.</para>
        /// <para>This method does nothing in this (PageBase) class. The overriden
        /// methods in derived classes should add file names to the collection.</para>
        /// </summary>
        /// <param name="files">The collection of file names to add to.</param>
        protected override void BuildRequiredCssFilesCollection(
            ICollection<string> files)
        {
            // Checked before the base call so a null collection fails here, naming the parameter.
            if (files == null)
            {
                throw new ArgumentNullException("files");
            }

            base.BuildRequiredCssFilesCollection(files);
            files.Add("ChangePasswordPage.css");
        }

        /// <summary>
        /// Called after page resources have been initialized with the current culture.
        /// Overriden in derived classes.
        /// </summary>
        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();
            // The template is formatted with the current culture; the second argument is read from
            // this page's local resources under the key "Title".
            Title = String.Format(CultureInfo.CurrentCulture,
                global::Resources.Strings.TitleTemplate,
                GetLocalResourceObject("Title"));
        }

        protected override IPresenter CreatePresenter()
        {
            // The presenter receives this page and works through the interface properties above.
            return new ChangePasswordPresenter(this);
        }

        #endregion

        #region Master page
        /// <summary>
        /// Hides the base Master with a cast, which throws InvalidCastException if the page uses
        /// any other master page type.
        /// </summary>
        public new SimpleMasterPage Master
        {
            get { return (SimpleMasterPage) base.Master; }
        }
        #endregion
    }
}
