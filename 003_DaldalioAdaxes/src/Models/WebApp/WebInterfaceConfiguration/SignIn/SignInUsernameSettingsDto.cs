namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

/// <summary>Username settings.</summary>
public class SignInUsernameSettingsDto
{
    /// <summary>Gets or sets a value indicating whether default domain is enabled.</summary>
    public bool DefaultDomainEnabled { get; set; }

    /// <summary>Gets or sets default domain.</summary>
    public string DefaultDomain { get; set; }

    /// <summary>Gets or sets LDAP attributes of user accounts that users can sign in with.</summary>
    public string[] UsernameProperties { get; set; }

    /// <summary>Gets or sets a value indicating whether a text example of user names is displayed on the sign-in page.</summary>
    public bool ExampleTextEnabled { get; set; }

    /// <summary>Gets or sets a text example of user names such as <c>your name@mycompany.com</c>.</summary>
    public string ExampleText { get; set; }

    /// <summary>Gets or sets a value indicating whether to show an option on the Sign In page that enables users to save their username.</summary>
    public bool RememberUsername { get; set; }
}
