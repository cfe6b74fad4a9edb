/*
 * Groups the four home page pane settings into one object and checks in the constructor that the
 * password self-service, change password and my account panes are supplied. The multifactor
 * authentication pane is stored without a check, so MultifactorAuthenticationPane may return null
 * and callers must allow for that.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    public class HomePageCardsSettings
    {
        private PasswordSelfServicePaneSettings passwordSelfServicePane;
        private ChangePasswordPaneSettings changePasswordPane;
        private HomePagePaneSettings myAccountPane;
        private HomePagePaneSettings multifactorAuthenticationPane;

        public HomePageCardsSettings(PasswordSelfServicePaneSettings passwordSelfServicePane,
            ChangePasswordPaneSettings changePasswordPane,
            HomePagePaneSettings myAccountPane,
            HomePagePaneSettings multifactorAuthenticationPane)
        {
            // All checks run before any field is set; multifactorAuthenticationPane is left out of
            // them and may be null.
            ExceptionHelper.ThrowIfNull(passwordSelfServicePane, nameof(passwordSelfServicePane));
            ExceptionHelper.ThrowIfNull(changePasswordPane, nameof(changePasswordPane));
            ExceptionHelper.ThrowIfNull(myAccountPane, nameof(myAccountPane));

            this.passwordSelfServicePane = passwordSelfServicePane;
            this.changePasswordPane = changePasswordPane;
            this.myAccountPane = myAccountPane;
            this.multifactorAuthenticationPane = multifactorAuthenticationPane;
        }

        public PasswordSelfServicePaneSettings PasswordSelfServicePane => passwordSelfServicePane;

        public ChangePasswordPaneSettings ChangePasswordPane => changePasswordPane;

        public HomePagePaneSettings MyAccountPane => myAccountPane;

        public HomePagePaneSettings MultifactorAuthenticationPane => multifactorAuthenticationPane;
    }
}
