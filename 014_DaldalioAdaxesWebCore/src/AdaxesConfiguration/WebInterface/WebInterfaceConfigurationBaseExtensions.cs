namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

/// <summary>
/// Provides extension methods for the <see cref="WebInterfaceConfigurationBase"/> class.
/// </summary>
public static class WebInterfaceConfigurationBaseExtensions
{
    /// <summary>
    /// Determines whether the specified <see cref="WebInterfaceConfigurationBase"/> instance represents the default
    /// REST API application.
    /// </summary>
    /// <param name="configuration">The configuration instance to check. Cannot be null.</param>
    /// <returns>true if the configuration represents the default REST API application; otherwise, false.</returns>
    /// <exception cref="ArgumentNullException">Thrown when configuration is null.</exception>
    public static bool IsRestApiApp(this WebInterfaceConfigurationBase configuration)
    {
        // Checked explicitly because an extension method can be called on a null reference without
        // a NullReferenceException.
        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        // The match is ordinal and case-insensitive, so any casing of the reserved name counts as
        // the REST API app.
        return StringComparer.OrdinalIgnoreCase.Equals(configuration.Name, "<REST API>");
    }
}
