/*
 * Reset-session request answered with an OperationResult; its required JSON body holds a required
 * password that is read through PossiblyEncryptedStringJsonConverter, so it may arrive in
 * encrypted form.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
	public class PssResetSessionResetPasswordRequest:
		PssResetSessionRequestBase<OperationResult>
	{
		[FromBody, Required]
		public PssResetSessionResetPasswordRequestBody Body { get; set; }

		public class PssResetSessionResetPasswordRequestBody
		{
			[Required]
			[JsonConverter(typeof(PossiblyEncryptedStringJsonConverter))]
			public string Password { get; set; }
		}
	}
}
