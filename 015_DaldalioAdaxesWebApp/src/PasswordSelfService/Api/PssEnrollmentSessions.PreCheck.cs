/*
 * A MediatR request answered with a bool, carrying a session Guid and a code string. Both are
 * marked [Required]; for the string, model validation rejects null, empty or whitespace-only
 * values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
    public class PreCheckPssAuthAppActivationCodeRequest : IRequest<bool>
    {
        [Required]
        public Guid SessionId { get; set; }
        [Required]
        public string Code { get; set; }
    }
}
