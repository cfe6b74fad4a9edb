/*
 * Abstract source of an attribute's display names: subclasses supply the attribute name, a generic
 * or type-specific name, and every specific name, which ToDto packs into one transfer object.
 */
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema;

public abstract class AttributeDisplayName
{
    protected abstract string Name { get; }
    public abstract string Get(string? objectType = null, Adaxes.Directory.DirectoryType directoryType = default);
    public abstract SpecificPropertyDisplayNameDto[] GetAllSpecific();

    public PropertyDisplayNameDto ToDto()
    {
        return new PropertyDisplayNameDto
        {
            Name = this.Name,
            GenericDisplayName = this.Get(),
            SpecificDisplayNames = this.GetAllSpecific()
        };
    }
}
