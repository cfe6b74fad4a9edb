/*
 * Adds a welcome label and a sign-out button to the help-and-support menu presenter. After the
 * base link setup, InitView hooks up sign-out and writes the welcome text. If the user's own
 * directory object is known, the text links to it. Otherwise it shows the account name, or, for a
 * non-administrator from an unmanaged domain, a guest label, with the button retitled to sign in
 * as someone else. HideView is overridden so that when neither link shows, only the sign-out
 * separator is hidden and the welcome menu stays.
 */
#region

using System;
using System.Globalization;
using System.Web;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Utils;

#endregion

namespace Daldalio.Adaxes.Web.Common.Controls
{
    public class SkeletonWelcomeMenuPresenter : HelpAndSupportMenuPresenter
    {
        public SkeletonWelcomeMenuPresenter(_ISkeletonWelcomeMenu view)
            : base(view)
        {
        }


        internal SkeletonWelcomeMenuPresenter(_ISkeletonWelcomeMenu view, WebInterfaceSection configSection)
            : base(view, configSection)
        {
        }


        /// <summary>
        /// Hides the base View and casts it to the wider interface. The cast cannot fail, because
        /// both constructors take an _ISkeletonWelcomeMenu.
        /// </summary>
        protected _ISkeletonWelcomeMenu View
        {
            get { return (_ISkeletonWelcomeMenu)base.View; }
        }


        protected override void InitView()
        {
            // The base runs first, so link visibility and a possible HideView call are settled
            // before the welcome text is set.
            base.InitView();

            View.SignOutLinkButton.Click += SignOutLinkButton_Click;

            AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(View.Context);

            if (userInfo.DirectoryObjectInfo != null)
            {
                // Builds a link to ViewObject.aspx with the user's directory path as the "path"
                // query parameter.
                string viewObjectUrl = UrlBuilder.BuildUrl(View.ResolveUrl("~/ViewObject.aspx"), "path",
                    userInfo.DirectoryObjectInfo.Path.ToString());

                // The object's name is HTML-encoded before going into the template; the URL goes
                // in as UrlBuilder produced it.
                View.WelcomeLabel.Text = string.Format(CultureInfo.CurrentCulture, Resources.Strings.WelcomeUserLinkTemplate,
                    viewObjectUrl, HttpUtility.HtmlEncode(userInfo.DirectoryObjectInfo.Name));
            }
            else
            {
                string userName;

                if (userInfo.IsUserFromUnmanagedDomain)
                {
                    // Service administrators from an unmanaged domain keep their own account name;
                    // other such users see the guest label.
                    if (userInfo.IsServiceAdministrator(View.Context))
                        userName = View.Context.CurrentUser.Name;
                    else
                    {
                        userName = Resources.Strings.Guest;
                        View.SignOutLinkButton.Text = Resources.Strings.SignInAnotherUser;
                    }
                }
                else
                {
                    userName = View.Context.CurrentUser.Name;
                }

                View.WelcomeLabel.Text = string.Format(CultureInfo.CurrentCulture, Resources.Strings.WelcomeUserTemplate,
                    userName);
            }
        }


        protected override void HideView()
        {
            View.SignOutSeparator.Visible = false;
        }


        private void SignOutLinkButton_Click(object sender, EventArgs eventArgs)
        {
            // Signs the current user out, passing null as the first argument.
            Authentication.AuthenticationUtils.SignOut(null, View.Context);
        }


        public interface _ISkeletonWelcomeMenu : HelpAndSupportMenuPresenter._IHelpAndSupportMenu
        {
            ILabel WelcomeLabel { get; }
            ILiteral WelcomeSeparator { get; }

            ILiteral SignOutSeparator { get; }
            ILinkButton SignOutLinkButton { get; }
        }
    }
}
