#nullable enable


using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema;

/// <summary>
/// Provides display name for an attribute which is not present in Adaxes known attribute list.
/// The display name is constructed from the attribute name.
/// </summary>
public class UnknownAttributeDisplayName : AttributeDisplayName
{
    private readonly string name;

    /// <summary>
    /// Throws when the name is null or empty.
    /// </summary>
    public UnknownAttributeDisplayName(string name)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
        this.name = name;
    }

    protected override string Name => name;

    /// <summary>
    /// The name is derived from the attribute name on every call. The object type and directory
    /// type are ignored.
    /// </summary>
    public override string Get(string? objectType = null, DirectoryType directoryType = DirectoryType.None)
    {
        return DirectorySchemaItemBuilder.ConvertNameToDisplayName(name)!;
    }

    /// <summary>
    /// Unknown attributes never have scoped names.
    /// </summary>
    public override SpecificPropertyDisplayNameDto[]? GetAllSpecific()
    {
        return null;
    }
}
