/*
 * Reset-session request answered with a PssResetSessionResponseDto; its required JSON body holds a
 * single required SMS or email code.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Dto;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
	public class PssResetSessionVerifySmsEmailCodeRequest:
		PssResetSessionRequestBase<PssResetSessionResponseDto>
	{
		[FromBody, Required]
		public PssResetSessionVerifySmsEmailCodeRequestBody Body { get; set; }

		public class PssResetSessionVerifySmsEmailCodeRequestBody
		{
			[Required]
			public string Code { get; set; }
		}
	}
}
