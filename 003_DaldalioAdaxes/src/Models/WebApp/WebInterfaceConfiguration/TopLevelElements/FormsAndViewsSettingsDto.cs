using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Forms and views settings.</summary>
/// <remarks>Such settings are used for selecting object forms and views.</remarks>
public class FormsAndViewsSettingsDto
{
    /// <summary>Gets object types.</summary>
    public ObjectTypeConfigurationDto[] ObjectTypes { get; set; }
}
