/*
 * An immutable pair of an object type name and its generic display name, both fixed in the
 * constructor and exposed through read-only properties.
 */
#nullable enable


using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

public class ObjectTypeDisplayNameDto
{
    private readonly string name;
    private readonly string genericDisplayName;

    public ObjectTypeDisplayNameDto(string name, string genericDisplayName)
    {
        this.name = name;
        this.genericDisplayName = genericDisplayName;
    }

    public string Name => name;

    /// <summary>The generic (undecorated) display name.</summary>
    public string GenericDisplayName => genericDisplayName;
}
