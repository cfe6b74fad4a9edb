using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	/// <summary>
	/// Webcore API controller managing serialized values of Exchange properties.
	/// </summary>
	[Authorize]
	[ApiController]
	[Route("api/directoryObjects/exchange/properties")]
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
	public class ExchangePropertiesController : MediatorApiController
	{
		/// <summary>
		/// Gets the core Exchange properties like mail-enabled, mailbox-enabled, Exchange server and other to determine if the object has Exchange features enabled.
		/// </summary>
		/// <param name="request">The request with parameters for Exchange properties read.</param>
		/// <returns>An asynchronous result with the result of Exchange properties read.</returns>
		/// <remarks>
		/// A successful result contains a <see cref="ExchangePropertiesResultDto{T}"/> instance with value of
		/// <see cref="ExchangePropertiesDto"/>.
		/// </remarks>
		[HttpGet("core")]
		public Task<ExchangePropertiesResultDto<ExchangePropertiesDto>> GetExchangeProperties(
			[FromQuery] GetExchangePropertiesRequest<ExchangePropertiesDto> request) =>
			Mediator.Send(request);

		/// <summary>
		/// Gets the usage information of Exchange mailbox.
		/// </summary>
		/// <param name="request">The request with parameters for Exchange properties read.</param>
		/// <returns>An asynchronous result with the result of Exchange properties read.</returns>
		/// <remarks>
		/// A successful result contains a <see cref="ExchangePropertiesResultDto{T}"/> instance with value of
		/// <see cref="ExchangeMailboxUsageInfo"/>.
		/// </remarks>
		[HttpGet("mailboxUsage")]
		public Task<ExchangePropertiesResultDto<ExchangeMailboxUsageInfo>> GetUsageInfo(
			[FromQuery] GetExchangePropertiesRequest<ExchangeMailboxUsageInfo> request) =>
			Mediator.Send(request);

		/// <summary>
		/// Gets the serialized value of msExchangeAutoReply property.
		/// </summary>
		/// <param name="request">The request with parameters for Exchange properties read.</param>
		/// <returns>An asynchronous result with the result of Exchange properties read.</returns>
		/// <remarks>
		/// A successful result contains a <see cref="ExchangePropertiesResultDto{T}"/> instance with value of
		/// <see cref="ExchangeAutoReplyValueDto"/>.
		/// </remarks>
		[HttpGet("autoReply")]
		public Task<ExchangePropertiesResultDto<ExchangeAutoReplyValueDto>> GetAutoReply(
			[FromQuery] GetExchangePropertiesRequest<ExchangeAutoReplyValueDto> request) =>
			Mediator.Send(request);

		/// <summary>
		/// Gets calendar permissions of the mailbox.
		/// </summary>
		/// <param name="request">The request with parameters for Exchange properties read.</param>
		/// <returns>An asynchronous result with the result of Exchange properties read.</returns>
		/// <remarks>
		/// A successful result contains a <see cref="ExchangePropertiesResultDto{T}"/> instance with value of
		/// <see cref="ExchangeCalendarAccessValueDto"/> containing the merged serialized values from calendar ACE attributes.
		/// </remarks>
		[HttpGet("calendarPermissions")]
		public Task<ExchangePropertiesResultDto<ExchangeCalendarAccessValueDto>> GetCalendarPermissions(
			[FromQuery] GetExchangePropertiesRequest<ExchangeCalendarAccessValueDto> request) =>
			Mediator.Send(request);

		/// <summary>
		/// Gets Send As of the mailbox.
		/// </summary>
		/// <param name="request">The request with parameters for Exchange properties read.</param>
		/// <returns>An asynchronous result with the result of Exchange properties read.</returns>
		/// <remarks>
		/// A successful result contains a <see cref="ExchangePropertiesResultDto{T}"/> instance with value of
		/// <see cref="ExchangeDirectoryObjectsValueDto"/> containing the current ACE object values (directory object relative
		/// distinguished names).
		/// </remarks>
		[HttpGet("sendAs")]
		public Task<ExchangePropertiesResultDto<ExchangeDirectoryObjectsValueDto>> GetSendAs(
			[FromQuery] GetSendAsPropertyRequest request) =>
			Mediator.Send(request);

		/// <summary>
		/// Gets Full Access permissions of the mailbox.
		/// </summary>
		/// <param name="request">The request with parameters for Exchange properties read.</param>
		/// <returns>An asynchronous result with the result of Exchange properties read.</returns>
		/// <remarks>
		/// A successful result contains a <see cref="ExchangePropertiesResultDto{T}"/> instance with value of
		/// <see cref="ExchangeFullAccessValueDto"/> containing the merged serialized values from full access ACE attributes.
		/// Value is empty if no one has full access permissions.
		/// </remarks>
		[HttpGet("fullAccess")]
		public Task<ExchangePropertiesResultDto<ExchangeFullAccessValueDto>> GetFullAccessTrustees(
			[FromQuery] GetFullAccessPropertyRequest request) =>
			Mediator.Send(request);

		/// <summary>
		/// Evaluates whether Full Access automapping can be set for the passed trustees.
		/// </summary>
		/// <param name="request">The request containing Windows SIDs of the trustees.</param>
		/// <returns>An asynchronous operation result. For each passed trustee returns an explanation by a <see cref="ExchangeNoAutomappingReason"/> value, or null if there are no issues with this trustee
		/// and automapping can be set.</returns>
		[HttpPost("fullAccess/canSetAutomapping")]
		public Task<ExchangeNoAutomappingReason?[]> CanSetAutomapping(
			CanSetAutomappingRequest request) =>
			Mediator.Send(request);

		/// <summary>
		/// Gets information about users that have full (wrapper) access to the required shared or linked mailbox.
		/// </summary>
		/// <param name="request">The request with parameters for Exchange properties read.</param>
		/// <returns>An asynchronous result with the result of Exchange properties read.</returns>
		/// <remarks>
		/// A successful result contains a <see cref="ExchangePropertiesResultDto{T}"/> instance with value of
		/// <see cref="ExchangeDirectoryObjectsValueDto"/> containing the current user values (directory object relative
		/// distinguished names).
		/// </remarks>
		[HttpGet("mailboxMembers")]
		public Task<ExchangePropertiesResultDto<ExchangeDirectoryObjectsValueDto>>
			GetMailboxMembers([FromQuery] GetMailboxMembersPropertyRequest request)
			=> Mediator.Send(request);

		/// <summary>
		/// Gets information about the mobile devices associated with the mailbox.
		/// </summary>
		/// <param name="request">The request with the Exchange properties read parameters.</param>
		/// <returns>An asynchronous result with the properties read result.</returns>
		/// <remarks>
		/// A successful result contains a <see cref="ExchangePropertiesResultDto{T}"/> instance with value of
		/// array of <see cref="ExchangeMobileDeviceDto"/> containing the user mobile device values.
		/// </remarks>
		[HttpGet("mobileDevices")]
		public Task<ExchangePropertiesResultDto<ExchangeMobileDeviceDto[]>> GetMobileDevices(
			[FromQuery] GetExchangeMobileDevicesRequest request)
			=> Mediator.Send(request);

		/// <summary>
		/// Gets the Exchange property permission access levels for the current user for the passed directory object.
		/// </summary>
		/// <param name="request">The request to get the Exchange property permission levels.</param>
		/// <returns>An asynchronous result with the Exchange property permission levels.</returns>
		[HttpGet("permissions")]
		public Task<ExchangePropertyPermission[]> GetPermissions([FromQuery] GetExchangePropertyPermissionsRequest request)
			=> Mediator.Send(request);

		/// <summary>
		/// Sets core Exchange properties of a mailbox-enabled or mail-enabled user, contact or group.
		/// </summary>
		/// <param name="request">The request to set Exchange properties.</param>
		/// <returns>An asynchronous result with operation result.</returns>
		[HttpPatch]
		public Task<OperationResult> SetExchangeProperties([FromBody] SetExchangePropertiesRequest request)
			=> Mediator.Send(request);
	}
}
