/*
 * Builds the DTO that describes a given IAdaxesService.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
	public interface IAdaxesServiceDtoFactory
	{
		AdaxesServiceDto Create(IAdaxesService service);
	}
}
