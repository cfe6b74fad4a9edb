/*
 * Reset-session request answered with a PssResetSessionResponseDto. Its required JSON body carries
 * an index, an answer and a captcha result, and only Index is marked Required, so Answer and
 * Captcha may be absent.
 */
using Daldalio.Adaxes.Web.App.PasswordSelfService.Dto;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth.Dto;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
    public class PssResetSessionVerifyAnswerRequest: PssResetSessionRequestBase<PssResetSessionResponseDto>
	{
		[FromBody, Required]
		public PssResetSessionVerifyAnswerRequestBody Body { get; set; }

		public class PssResetSessionVerifyAnswerRequestBody
		{
			[Required]
			public int Index { get; set; }
            public string Answer { get; set; }
            public CaptchaResultDto Captcha { get; set; }
		}
	}
}
