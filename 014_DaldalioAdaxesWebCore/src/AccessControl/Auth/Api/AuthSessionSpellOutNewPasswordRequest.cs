/*
 * Describes a request that posts a new password to an auth session and gets back an array of
 * spell-out items for that password.
 */
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.Directory.Dto;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api
{
	/// <clientparamsname>SpellOutPassword</clientparamsname>
	public class AuthSessionSpellOutNewPasswordRequest : AuthSessionRequestBase<PasswordSpellOutItemDto[]>
	{
		/// <clientparams>
		[FromBody, Required]
		public AuthSessionSpellOutNewPasswordRequestBody Body { get; set; }

		/// <summary>
		/// Password is required and, by default, may not be empty. Its JSON value passes through a
		/// converter that accepts a possibly encrypted string.
		/// </summary>
		public class AuthSessionSpellOutNewPasswordRequestBody
		{
			/// <clientparam
			///     localname="userPassword" typ="string"
			/// ></clientparam>
			[Required]
			[JsonConverter(typeof(PossiblyEncryptedStringJsonConverter))]
			public string Password { get; set; }
		}
		/// </clientparams>
	}
}
