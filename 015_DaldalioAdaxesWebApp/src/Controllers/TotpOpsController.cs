/*
 * Returns the authentication apps in use, read from the injected reset-MFA queries, as a sorted
 * array wrapped in an already completed task, so no work runs asynchronously.
 */
using System.Threading.Tasks;

using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.Directory.ResetMfa;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.CommonSignIn)]
	[Route("api/totp")]
    [ApiController]
    public class TotpOpsController: ControllerBase
    {
	    private readonly IResetMfaQueries resetMfaQueries;

        public TotpOpsController(IResetMfaQueries resetMfaQueries)
		{
            this.resetMfaQueries = resetMfaQueries;
        }
		
        [HttpGet("usedApps")]
        public Task<AuthApplication[]> GetEnrollments()
        {
            var authApp = resetMfaQueries.GetAdaxesUsedAuthApps();
			// Sorts in place with the default comparer, so AuthApplication must be comparable or
			// Sort throws InvalidOperationException; a null array throws ArgumentNullException.
			System.Array.Sort(authApp);
            return Task.FromResult(authApp);
        }
	}
}
