/*
 * Abstract base for a directory object with an optional display name override, which defaults to
 * null; subclasses supply the wrapped object and build its DTO from the given parameters.
 */
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;

public abstract class TopLevelDirectoryObject
{
    public string CustomDisplayName { get; init; } = null;
    public abstract IDirectoryObject Object { get; }

    public abstract DirectoryObjectDto ToDto(CreateDirectoryObjectDtoParameters createObjParams);
}
