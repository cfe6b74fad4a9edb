namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

/// <summary>Brute force protection settings.</summary>
public class BruteForceProtectionSettingsDto
{
    /// <summary>Gets or sets a value indicating whether brute force protection is enabled.</summary>
    public bool Enabled { get; set; }

    /// <summary>Gets or sets a value indicating whether CAPTCHA human authentication test is enabled.</summary>
    public bool? CaptchaEnabled { get; set; }

    /// <summary>Gets or sets the look of the CAPTCHA image; the defaults until the configuration sets it.</summary>
    public TopLevelElements.CaptchaSettingsDto CaptchaSettings { get; set; } = TopLevelElements.CaptchaSettingsDto.CreateDefault();

    /// <summary>Gets or sets a value indicating whether the sign-in system responds slower to users' actions after a specific number of failed sign-in attempts.</summary>
    public bool? DelayResponseEnabled { get; set; }

    /// <summary>Gets or sets a number of failed sign-in attempts after which the sign-in system responds slower to user actions.</summary>
    public int? DelayResponseAttemptsCount { get; set; }

    /// <summary>Gets or sets a value indicating whether the security question feature is enabled.</summary>
    public bool? SecurityQuestionEnabled { get; set; }

    /// <summary>Gets or sets a number of failed sign-in attempts after which the sign-in system asks the user a security question.</summary>
    public int? SecurityQuestionAttemptsCount { get; set; }

    /// <summary>Gets or sets a security question.</summary>
    public string SecurityQuestionText { get; set; }

    /// <summary>Gets or sets an answer to a security question.</summary>
    public string SecurityQuestionAnswer { get; set; }

    /// <summary>Gets or sets a value indicating whether a generic error message is displayed when the user's account is locked out.</summary>
    public bool? ShowGenericErrorMessageEnabled { get; set; }

    /// <summary>Gets or sets the number of failed sign-in attempts after which the user sees message that their account soon will be locked out.</summary>
    public int InvalidLoginWarningLimit { get; set; }
}
