/*
 * A MediatR request that is answered with a PssEnrollmentSessionDto. Its only input is the
 * Reenroll flag, so everything else needed to build the session has to come from outside the
 * request, such as the caller's identity or the policy settings.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Dto;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService.Dto;
using Daldalio.Adaxes.Web.Core.Localization;


namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
    public class CreatePssEnrollmentSessionRequest : IRequest<PssEnrollmentSessionDto>
    {
        public bool Reenroll { get; set; }
    }
}
