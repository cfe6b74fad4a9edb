/*
 * Reset-session request answered with a PssResetSessionResponseDto; its required JSON body holds a
 * single required authenticator-app code.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Dto;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
	public class PssResetSessionVerifyAuthAppRequest:
		PssResetSessionRequestBase<PssResetSessionResponseDto>
	{
		[FromBody, Required]
		public PssResetSessionVerifyAuthAppRequestBody Body { get; set; }

		public class PssResetSessionVerifyAuthAppRequestBody
		{
			[Required]
			public string Code { get; set; }
		}
	}
}
