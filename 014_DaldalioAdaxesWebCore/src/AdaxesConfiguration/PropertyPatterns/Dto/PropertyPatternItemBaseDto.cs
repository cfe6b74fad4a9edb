using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto;

/// <summary>
/// Represents information about property pattern item.
/// </summary>
[JsonDerivedType(typeof(DefaultPropertyPatternItemDto), "DefaultPropertyPatternItemDto")]
[JsonDerivedType(typeof(UsernamePropertyPatternItemDto), "UsernamePropertyPatternItemDto")]
[JsonDerivedType(typeof(MailboxDatabasePropertyPatternItemDto), "MailboxDatabasePropertyPatternItemDto")]
[JsonDerivedType(typeof(MailboxStoragePropertyPatternItemDto), "MailboxStoragePropertyPatternItemDto")]
public abstract class PropertyPatternItemBaseDto
{
    /// <summary>
    /// Gets or sets the name of the property the item applies to.
    /// </summary>
    [Required]
    public string PropertyName { get; set; }
}
