using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto;

/// <summary>
/// Represents information about a default property pattern.
/// </summary>
public class DefaultPropertyPatternItemDto : PropertyPatternItemBaseDto
{
    /// <summary>
    /// Gets or sets a flag indicating whether the property is required.
    /// </summary>
    public bool IsPropertyRequired { get; set; }

    /// <summary>
    /// Gets or sets the default property value.
    /// </summary>
    public object DefaultValue { get; set; }

    /// <summary>
    /// Gets or sets how to generate the default value.
    /// </summary>
    public PropertyPatternDefaultValueGenerationOptions DefaultValueGenerationOptions { get; set; }

    /// <summary>
    /// Gets or sets constraints applied to the property value.
    /// </summary>
    public PropertyPatternConstraintInfo[] Constraints { get; set; }

    /// <summary>
    /// Gets or sets the hint about the property value.
    /// </summary>
    public string Hint { get; set; }

    /// <summary>
    /// Gets or sets information displayed about the property.
    /// </summary>
    public PropertyPatternInfoMode PropertyInfoMode { get; set; }

    /// <summary>
    /// Gets or sets a custom help string about the property.
    /// </summary>
    public string CustomHelpText { get; set; }
}
