using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Api;

/// <summary>
///     Base class for Modify* requests.
/// </summary>
public abstract class ModifyDirectoryObjectRequestBase
{
    /// <summary>
    ///     Gets or sets collection of directory object property modifications.
    /// </summary>
    public DirectoryPropertyModificationDto[] Properties { get; set; }

    /// <summary>
    ///     Gets or sets modification of M365 properties.
    /// </summary>
    [Obsolete("Add modifications to Properties for M365 related properties.")]
    public M365PropertiesModificationLegacyDto? M365 { get; set; }

    /// <summary>
    ///     Prefer this property over Properties[Photo].
    /// </summary>
    public byte[]? Photo { get; set; }
}
