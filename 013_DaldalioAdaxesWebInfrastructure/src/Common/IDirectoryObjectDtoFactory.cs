/*
 * Builds directory object DTOs shaped by the given creation parameters, from either a search
 * result or an object snapshot. It also maps an object class name to a type code.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
	public interface IDirectoryObjectDtoFactory
	{
		DirectoryObjectDto CreateObject(AdmSearchResult searchResult, CreateDirectoryObjectDtoParameters createObjectParams);

		DirectoryObjectDto CreateObject(IAdmObjectSnapshot objectSnapshot, CreateDirectoryObjectDtoParameters createObjectParams);

		DirectoryObjectTypeCode GetObjectTypeCode(string objectClassName);
	}
}
