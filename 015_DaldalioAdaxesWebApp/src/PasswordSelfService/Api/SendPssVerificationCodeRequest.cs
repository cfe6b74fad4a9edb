/*
 * MediatR request with no response value, carrying a session id and a required destination string.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
	public class SendPssVerificationCodeRequest: IRequest
	{
		[Required]
		public Guid SessionId { get; set; }

		[Required]
		public string Destination { get; set; }
	}
}
