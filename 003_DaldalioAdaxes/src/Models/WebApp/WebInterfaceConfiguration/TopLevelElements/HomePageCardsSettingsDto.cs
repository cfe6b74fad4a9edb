using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Home page cards settings.</summary>
public class HomePageCardsSettingsDto
{
    /// <summary>Gets or sets password self-service card settings.</summary>
    public PasswordSelfServiceHomePageCardDto PasswordSelfServicePane { get; set; }

    /// <summary>Gets or sets change password card settings.</summary>
    public ChangePasswordHomePageCardDto ChangePasswordPane { get; set; }

    /// <summary>Gets or sets My Account card settings.</summary>
    public HomePageCardDto MyAccountPane { get; set; }

    /// <summary>Gets or sets multifactor authentication card settings.</summary>
    public HomePageCardDto MultifactorAuthenticationPane { get; set; }
}
