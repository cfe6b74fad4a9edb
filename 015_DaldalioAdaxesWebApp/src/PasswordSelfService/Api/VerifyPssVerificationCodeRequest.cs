/*
 * MediatR request pairing a session id with a required code string, answered with a bool.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
	public class VerifyPssVerificationCodeRequest: IRequest<bool>
	{
		[Required]
		public Guid SessionId { get; set; }

		[Required]
		public string Code { get; set; }
	}
}
