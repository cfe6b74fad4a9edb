namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

/// <summary>Sign-in settings.</summary>
public class SignInPageCustomizationDto
{
    /// <summary>Gets or sets a value indicating whether the custom top part is added on the sign-in page.</summary>
    public bool TopPartHtmlEnabled { get; set; }

    /// <summary>Gets or sets custom HTML code added at the top of the sign-in page.</summary>
    public string TopPartHtml { get; set; }

    /// <summary>Gets or sets a value indicating whether the custom bottom part is added on the sign-in page.</summary>
    public bool BottomPartHtmlEnabled { get; set; }

    /// <summary>Gets or sets custom HTML code added at the bottom of the sign-in page.</summary>
    public string BottomPartHtml { get; set; }

    /// <summary>Gets or sets a value indicating whether help and support links are displayed on the sign-in page.</summary>
    public bool HelpSupportLinksEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether users are able to select a sign-in page language with a UI language selector.</summary>
    public bool LanguageSelectionEnabled { get; set; }
}
