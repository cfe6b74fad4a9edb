/*
 * Answers a MediatR request for the service's licensing state by reading the status from the
 * injected service configuration and wrapping it in a DTO. The request carries no input, and the
 * handler holds nothing but that configuration.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Service;
using Daldalio.Adaxes.Web.Core.Utils.HealthCheck.Dto;

namespace Daldalio.Adaxes.Web.Core.Utils.HealthCheck.Api
{
	/// <summary>
	/// Handles GetLicensingInfo requests.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<GetAdaxesServiceLicensingInfoRequest, AdaxesServiceLicensingInfoDto>))]
	public class GetAdaxesServiceLicensingInfoRequestHandler : IRequestHandler<GetAdaxesServiceLicensingInfoRequest, AdaxesServiceLicensingInfoDto>
	{
		private readonly IAdaxesServiceConfiguration configuration;

		/// <summary>
		/// Initializes a new instance of the <see cref="GetAdaxesServiceLicensingInfoRequestHandler"/> class.
		/// </summary>
		/// <param name="configuration">Adaxes service configuration.</param>
		public GetAdaxesServiceLicensingInfoRequestHandler(IAdaxesServiceConfiguration configuration)
		{
			this.configuration = configuration;
		}

		/// <inheritdoc/>
		public Task<AdaxesServiceLicensingInfoDto> Handle(GetAdaxesServiceLicensingInfoRequest request, CancellationToken cancellationToken)
		{
			// The handler keeps no copy of the status; it asks the licensing object on each call
			// and returns the value in an already completed task, since no asynchronous work is
			// done.
			var status = this.configuration.Licensing.GetStatus();
			return Task.FromResult(new AdaxesServiceLicensingInfoDto { Status = status });
		}
	}
}
