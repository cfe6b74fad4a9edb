/*
 * Defines the request that sends an authenticator app activation code to an auth session in the
 * JSON body and returns a boolean.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api
{
	public class AuthSessionVerifyAuthAppActivationCodeRequest : AuthSessionRequestBase<bool>
	{
		[Required]
		[FromBody]
		public PreCheckAuthAppActivationCodeRequestBody Body { get; set; }

		public class PreCheckAuthAppActivationCodeRequestBody
		{
			public string Code { get; set; }
		}
	}
}
