using MediatR;
using Daldalio.Adaxes.Web.Core.Utils.HealthCheck.Dto;

namespace Daldalio.Adaxes.Web.Core.Utils.HealthCheck.Api
{
	/// <summary>
	///   Represents a GetConnectionInfo request.
	/// </summary>
	public class GetAdaxesServiceHealthInfoRequest : IRequest<AdaxesServiceHealthInfoDto>
	{
	}
}
