using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.App.Controllers
{
    /// <summary>
    /// API controller for actions with user objects.
    /// </summary>
    [Authorize]
    [ApiController]
    [Route("api/directoryObjects/account")]
    [ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)]
    public class AccountController : MediatorApiController
    {
        /// <summary>
        /// Disables AD or Azure AD user account.
        /// </summary>
        /// <param name="request">Request data.</param>
        /// <returns>Operation result.</returns>
        [HttpPost("disable")]
        public Task<OperationResult> DisableAccount(DisableAccountRequest request) => Mediator.Send(request);

        /// <summary>
        /// Enables AD or Azure AD user account.
        /// </summary>
        /// <param name="request">Request data.</param>
        /// <returns>Operation result.</returns>
        [HttpPost("enable")]
        public Task<OperationResult> EnableAccount(EnableAccountRequest request) => Mediator.Send(request);

        /// <summary>
        /// Unlocks AD or Azure AD user account.
        /// </summary>
        /// <param name="request">Request data.</param>
        /// <returns>Operation result.</returns>
        [HttpPost("unlock")]
        public Task<OperationResult> UnlockAccount(UnlockAccountRequest request) => Mediator.Send(request);

        /// <summary>
        /// Resets AD or Azure AD user account.
        /// </summary>
        /// <param name="request">Request data.</param>
        /// <returns>Operation result.</returns>
        [HttpPost("reset")]
        public Task<OperationResult> ResetAccount(ResetAccountRequest request) => Mediator.Send(request);
    }
}
