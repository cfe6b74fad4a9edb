/*
 * Serves GET api/managedDomains/all behind the AdmAuthorize filter. It returns the Active
 * Directory managed domains obtained from the IManagedDomainsUtils that is injected when the
 * controller is resolved.
 */
using System.Collections.Generic;
using System.Web.Http;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Configurator.Controllers
{
    [AdmAuthorize]
    [RoutePrefix("api/managedDomains")]
    public class ManagedDomainsController : ApiController
    {
        private readonly IManagedDomainsUtils managedDomainsUtils;

        public ManagedDomainsController(IManagedDomainsUtils managedDomainsUtils)
        {
            // The constructor fails fast on a null dependency, so GetManagedDomains can use the
            // field without checking it.
            ExceptionHelper.ThrowIfNull(managedDomainsUtils, nameof(managedDomainsUtils));

            this.managedDomainsUtils = managedDomainsUtils;
        }

        [HttpGet]
        [Route("all")]
        public IList<ManagedDomainDto> GetManagedDomains()
        {
            return managedDomainsUtils.GetDomains(DirectoryTypes.ActiveDirectory, false);
        }
    }
}
