/*
 * A MediatR request answered with an OperationResult. It has no fields at all, so a handler can
 * only work from state outside the request itself.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Guid = System.Guid;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
    public class PssDisenrollRequest : IRequest<OperationResult>
    {
    }
}
