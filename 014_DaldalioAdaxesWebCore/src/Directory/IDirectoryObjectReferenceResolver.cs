/*
 * Turns a list of object references into DTOs in one call, using the given DTO creation
 * parameters.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public interface IDirectoryObjectReferenceResolver
    {
        DirectoryObjectDto[] ResolveAll(IList<DirectoryObjectReferenceDto> references, CreateDirectoryObjectDtoParameters createObjParams);
    }
}
