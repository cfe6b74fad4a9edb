/*
 * Reset-session request whose required JSON body carries a single required client request key; it
 * is answered with a PssResetSessionResponseDto.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Dto;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
	public class PssResetSessionSetClientRequestKeyRequest:
		PssResetSessionRequestBase<PssResetSessionResponseDto>
	{
		[FromBody, Required]
		public PssResetSessionSetClientRequestKeyRequestBody Body { get; set; }

		public class PssResetSessionSetClientRequestKeyRequestBody
		{
			[Required]
			public string RequestKey { get; set; }
		}
	}
}
