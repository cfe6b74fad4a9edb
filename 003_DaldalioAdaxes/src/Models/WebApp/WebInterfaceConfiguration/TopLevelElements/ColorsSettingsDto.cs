using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Colors settings.</summary>
public class ColorsSettingsDto
{
    /// <summary>Gets or sets accent color.</summary>
    public int AccentColor { get; set; }

    /// <summary>Gets or sets Accent 1 Color.</summary>
    public int Accent1Color { get => AccentColor; set => AccentColor = value; }

    /// <summary>Gets Accent Color built-in default value.</summary>
    /// <returns>Accent Color built-in default value.</returns>
    /// <remarks>As a result of the new theme styles, accent color parameters are applied with built-in default values.</remarks>
    [Obsolete]
    public static int GetDefaultAccentColor()
    {
        // Returns the RGB components 23, 85, 168 packed into one integer by the shared transform
        // helper.
        return Transform.CreateRgbColorValue(23, 85, 168);
    }
}
