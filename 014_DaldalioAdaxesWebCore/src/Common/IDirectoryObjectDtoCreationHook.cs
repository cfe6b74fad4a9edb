/*
 * Takes a directory object DTO and returns a DTO, so an implementation can alter it or replace it.
 */
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Common
{
	public interface IDirectoryObjectDtoCreationHook
	{
		DirectoryObjectDto OnCreated(DirectoryObjectDto obj);
	}
}
