using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth.Dto;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api
{
	/// <clientparamsname>SetPassword</clientparamsname>
	public class AuthSessionSetPasswordRequest : AuthSessionRequestBase<AuthSessionResponse>
	{
		/// <clientparams>
		[FromBody, Required]
		public AuthSessionSetPasswordRequestBody Body { get; set; }

		/// <summary>
		/// Password may be an empty string: Required allows empty here, so only a missing value
		/// fails validation.
		/// </summary>
		public class AuthSessionSetPasswordRequestBody
		{
			/// <clientparam
			///   localname="userPassword" typ="string"
			/// ></clientparam>
			[Required(AllowEmptyStrings = true)]
			[JsonConverter(typeof(PossiblyEncryptedStringJsonConverter))]
			public string Password { get; set; }

			/// <clientparam
			///   localname="captcha" remote="Captcha" typ="CaptchaResult" default="null"
			///   desc="decoded captcha used in captcha verification request, if performed"
			/// ></clientparam>
			public CaptchaResultDto Captcha { get; set; }
		}
		/// </clientparams>
	}
}
