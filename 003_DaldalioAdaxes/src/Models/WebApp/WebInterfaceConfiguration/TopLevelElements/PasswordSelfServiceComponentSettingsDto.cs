using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Password self-service component settings.</summary>
public class PasswordSelfServiceComponentSettingsDto
{
    /// <summary>Gets or sets a value indicating whether user is allowed to generate a password.</summary>
    public bool GenerateEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether generated password is displayed as words instead of characters.</summary>
    public bool SpelloutEnabled { get; set; }

    /// <summary>Gets or sets custom message.</summary>
    public ConfigurableTextDto CustomMessage { get; set; }

    /// <summary>Creates default settings.</summary>
    /// <returns>Settings with default values.</returns>
    public static PasswordSelfServiceComponentSettingsDto CreateDefault()
    {
        // The custom message is an empty object rather than null, so callers can read it without a
        // null check.
        return new PasswordSelfServiceComponentSettingsDto
        {
            GenerateEnabled = true,
            SpelloutEnabled = true,
            CustomMessage = new ConfigurableTextDto()
        };
    }
}
