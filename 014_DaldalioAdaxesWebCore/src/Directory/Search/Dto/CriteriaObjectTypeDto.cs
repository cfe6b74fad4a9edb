using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

/// <summary>
/// Object type available for criteria
/// </summary>
public class CriteriaObjectTypeDto
{
    public string Name { get; set; }
    public string DisplayName { get; set; }
    /// <summary>
    /// The directory type this object type belongs to.
    /// </summary>
    public DirectoryTypes DirectoryType { get; set; }
    public string DefaultPropertyName { get; set; }
}
