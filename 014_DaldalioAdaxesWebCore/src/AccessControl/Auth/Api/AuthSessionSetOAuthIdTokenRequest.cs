/*
 * Defines the request that submits an OAuth ID token to an auth session, with the body bound from
 * JSON.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api
{
	public class AuthSessionSetOAuthIdTokenRequest : AuthSessionRequestBase<AuthSessionResponse>
	{

		[FromBody, Required]
		public AuthSessionSetOAuthIdTokenRequestBody Body { get; set; }

		public class AuthSessionSetOAuthIdTokenRequestBody
		{
			[Required]
			public string IdToken { get; set; }
		}
	}
}
