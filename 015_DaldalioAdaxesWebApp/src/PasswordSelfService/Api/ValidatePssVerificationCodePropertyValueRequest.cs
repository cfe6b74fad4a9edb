/*
 * MediatR request pairing a session id with a value string, both marked required, and answered
 * with a DirectoryValueFormatErrorDto.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Directory.EditValues;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
    public class ValidatePssVerificationCodePropertyValueRequest: IRequest<DirectoryValueFormatErrorDto>
    {
        [Required]
        public Guid SessionId { get; set; }

        [Required]
        public string Value { get; set; }
    }
}
