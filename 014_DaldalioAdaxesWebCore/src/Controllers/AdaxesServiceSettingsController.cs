using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Models.ServiceConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Settings.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;

namespace Daldalio.Adaxes.Web.Core.Controllers
{
	/// <summary>
	/// Controller for working with Adaxes configuration
	/// </summary>
	[ApiController]
	[Route("api/adaxesServiceSettings")]
	[Authorize]
	public class AdaxesServiceSettingsController : MediatorApiController
	{
		/// <summary>
		/// Gets the Email settings of Adaxes service.
		/// </summary>
		/// <returns>The email settings of Adaxes service.</returns>
		[HttpGet("email")]
		public Task<EmailSettingsDto> GetEmailSettings()
		{
			// As with the other settings endpoints, the empty request is routed to its handler by
			// the response type only.
			GetEmptyRequest<EmailSettingsDto> request = new();
			return Mediator.Send(request);
		}

		/// <summary>
		/// Gets the SMS settings of Adaxes service.
		/// </summary>
		/// <returns>The sms settings of Adaxes service.</returns>
		[HttpGet("sms")]
		public Task<SmsSettingsDto> GetSmsSettings()
		{
			// The SMS settings come from the handler registered for GetEmptyRequest with
			// SmsSettingsDto.
			GetEmptyRequest<SmsSettingsDto> request = new();
			return Mediator.Send(request);
		}


		/// <summary>
		/// Gets the MFA settings of Adaxes service.
		/// </summary>
		/// <returns>The MFA settings of Adaxes service.</returns>
		[HttpGet("mfa")]
		public Task<MfaSettingsDto> GetMfaSettings()
		{
			// The MFA settings come from the handler registered for GetEmptyRequest with
			// MfaSettingsDto.
			GetEmptyRequest<MfaSettingsDto> request = new();
			return Mediator.Send(request);
		}
	}
}
