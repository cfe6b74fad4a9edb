using Daldalio.Adaxes.Models.Utils;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Translation overrides.</summary>
public class TranslationOverridesDto
{
    /// <summary>Gets language identifier.</summary>
    public string Language { get; set; }

    /// <summary>Gets translation identifiers and values.</summary>
    /// <remarks>Item identifier is a resource identifier and item value is a translation.</remarks>
    public ResourceItemDto[] Items { get; set; }

    /// <summary>Gets or sets a value indicating whether translation is visible in sign in page and on home page.</summary>
    public bool? Visible { get; set; }
}
