/*
 * Reset-session request whose required JSON body holds a required password, read through
 * PossiblyEncryptedStringJsonConverter; it is answered with an array of PasswordSpellOutItemDto.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.Directory.Dto;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
	public class PssResetSessionSpellOutPasswordRequest:
		PssResetSessionRequestBase<PasswordSpellOutItemDto[]>
	{
		[FromBody, Required]
		public PssResetSessionSpellOutPasswordRequestBody Body { get; set; }

		public class PssResetSessionSpellOutPasswordRequestBody
		{
			[Required]
			[JsonConverter(typeof(PossiblyEncryptedStringJsonConverter))]
			public string Password { get; set; }
		}
	}
}
