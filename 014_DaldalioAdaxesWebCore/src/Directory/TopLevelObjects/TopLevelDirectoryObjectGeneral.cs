using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;

/// <summary>
/// Top-level directory object for objects that are not domains
/// </summary>
public class TopLevelDirectoryObjectGeneral : TopLevelDirectoryObject
{
    private readonly IDirectoryObject @object;

    public TopLevelDirectoryObjectGeneral(IDirectoryObject @object)
    {
        ExceptionHelper.ThrowIfNull(@object, nameof(@object));

        this.@object = @object;
    }

    public override IDirectoryObject Object => this.@object;

    /// <summary>
    /// Converts this instance to a directory object DTO.
    /// </summary>
    public override DirectoryObjectDto ToDto(CreateDirectoryObjectDtoParameters createObjParams)
    {
        // The DTO is built from the directory object resolved by GUID when the entry was read.
        var dto = this.Object.ToDto(createObjParams);

        // As for domains, only a null CustomDisplayName keeps the object's own name.
        if (this.CustomDisplayName != null)
        {
            dto.DisplayName = this.CustomDisplayName;
        }

        return dto;
    }
}
