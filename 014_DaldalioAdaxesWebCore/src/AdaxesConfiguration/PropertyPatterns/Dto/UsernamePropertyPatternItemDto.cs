namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto;

/// <summary>
/// Represents information about username property pattern.
/// </summary>
public class UsernamePropertyPatternItemDto : DefaultPropertyPatternItemDto
{
    /// <summary>
    /// Gets or sets information about domains that can be selected for the property.
    /// </summary>
    public UsernameDomainSelectionOptionsDto[] DomainOptions { get; set; }
}
