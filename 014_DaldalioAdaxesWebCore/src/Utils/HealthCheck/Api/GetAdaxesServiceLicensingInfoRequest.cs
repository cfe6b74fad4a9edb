using MediatR;
using Daldalio.Adaxes.Web.Core.Utils.HealthCheck.Dto;

namespace Daldalio.Adaxes.Web.Core.Utils.HealthCheck.Api
{
	/// <summary>
	///   Represents a GetLicensingInfo request.
	/// </summary>
	public class GetAdaxesServiceLicensingInfoRequest : IRequest<AdaxesServiceLicensingInfoDto>
	{
	}
}
