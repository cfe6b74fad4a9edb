using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth.Dto;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api
{
	/// <summary>
	/// Create auth session request for precheck
	/// </summary>
	public class CreateAuthSessionPreCheckRequest : CreateAuthSessionRequest
	{
		/// <inheritdoc />
		public override CreateAuthSessionRequestType RequestType => CreateAuthSessionRequestType.PreCheck;
	}

	/// <summary>
	/// Create auth session request for prototype ticket
	/// </summary>
	public class CreateAuthSessionPrototypeRequest : CreateAuthSessionRequest
	{
		/// <inheritdoc />
		public override CreateAuthSessionRequestType RequestType => CreateAuthSessionRequestType.PrototypeTicket;

		/// <summary>
		/// Prototype ticket id
		/// </summary>
		[Required]
		public string PrototypeTicketId { get; set; }
	}

	/// <summary>
	/// Create auth session request.
	/// "RequestType" is a discriminating property.
	/// </summary>
	[JsonConverter(typeof(LegacyPolymorphicJsonConverter<CreateAuthSessionRequest, CreateAuthSessionRequest.IStronglyTypedCreateAuthSession>))]
	public abstract partial class CreateAuthSessionRequest : MediatR.IRequest<AuthSessionResponse>, CreateAuthSessionRequest.IStronglyTypedCreateAuthSession
	{
		/// <inheritdoc />
		[LegacyTypeDiscriminator]
		public abstract CreateAuthSessionRequestType RequestType { get; }
	}

	/// <summary>
	/// Create auth session request with username
	/// </summary>
	public class CreateAuthSessionUsernameRequest : CreateAuthSessionRequest
	{
		/// <summary>
		/// Username
		/// </summary>
		[Required]
		public string Username { get; set; }

		/// <summary>
		/// Should prefer entra ID user
		/// </summary>
		public bool PreferEntraId { get; set; } = false;

		/// <summary>
		/// Captcha
		/// </summary>
		public CaptchaResultDto Captcha { get; set; }

		/// <inheritdoc />
		public override CreateAuthSessionRequestType RequestType => CreateAuthSessionRequestType.Username;
	}
}
