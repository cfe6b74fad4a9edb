namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Mouseover popup object type settings.</summary>
public class MouseoverPopupObjectTypeSettingsDto
{
    /// <summary>Gets or sets a value indicating whether the popup is displayed for this object type.</summary>
    public bool Enabled { get; set; }

    /// <summary>Gets or sets an object type name.</summary>
    public string ObjectType { get; set; }

    /// <summary>Gets or sets properties.</summary>
    public string[] Properties { get; set; }
}
