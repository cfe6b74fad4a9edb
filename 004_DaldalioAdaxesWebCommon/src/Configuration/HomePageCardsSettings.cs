/*
 * Holds the settings of four home page panes as immutable references. The constructor rejects null
 * for the password self-service, change-password and my-account panes through
 * ExceptionHelper.ThrowIfNull. The multifactor authentication pane is not checked, so it alone may
 * be null.
 */
using Daldalio.Adaxes.Web.Common.Configuration.HomePage;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public class HomePageCardsSettings
    {
        private PasswordSelfServicePaneSettings passwordSelfServicePane;
        private ChangePasswordPaneSettings changePasswordPane;
        private HomePagePaneSettings myAccountPane;
        /// <summary>
        /// The only pane field the constructor lets through as null.
        /// </summary>
        private HomePagePaneSettings multifactorAuthenticationPane;

        public HomePageCardsSettings(
            PasswordSelfServicePaneSettings passwordSelfServicePane,
            ChangePasswordPaneSettings changePasswordPane,
            HomePagePaneSettings myAccountPane,
            HomePagePaneSettings multifactorAuthenticationPane)
        {
            Utils.ExceptionHelper.ThrowIfNull(passwordSelfServicePane, "passwordSelfServicePane");
            Utils.ExceptionHelper.ThrowIfNull(changePasswordPane, "changePasswordPane");
            Utils.ExceptionHelper.ThrowIfNull(myAccountPane, "myAccountPane");

            this.passwordSelfServicePane = passwordSelfServicePane;
            this.changePasswordPane = changePasswordPane;
            this.myAccountPane = myAccountPane;
            this.multifactorAuthenticationPane = multifactorAuthenticationPane;
        }

        public PasswordSelfServicePaneSettings PasswordSelfServicePane
        {
            get { return passwordSelfServicePane; }
        }

        public ChangePasswordPaneSettings ChangePasswordPane
        {
            get { return changePasswordPane; }
        }

        public HomePagePaneSettings MyAccountPane
        {
            get { return myAccountPane; }
        }

        /// <summary>
        /// Can return null, because the constructor stores this pane without a null check.
        /// </summary>
        public HomePagePaneSettings MultifactorAuthenticationPane
        {
            get { return multifactorAuthenticationPane; }
        }
    }
}
