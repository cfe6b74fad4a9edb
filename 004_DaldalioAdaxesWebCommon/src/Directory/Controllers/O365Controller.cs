/*
 * Exposes two authorized GET endpoints over the Microsoft 365 container. Each request resolves the
 * well-known M365 object through the injected provider and forwards the call to it, returning SKU
 * information or whether tenants exist.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Microsoft365;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
    /// <summary>
    /// AdmAuthorize on the class applies to both actions.
    /// </summary>
    [AdmAuthorize]
    public class O365Controller : ApiController
    {
        private readonly IDirectoryObjectProvider objectProvider;

        public O365Controller(IDirectoryObjectProvider objectProvider)
        {
            if (objectProvider == null)
            {
                throw new ArgumentNullException("objectProvider");
            }

            this.objectProvider = objectProvider;
        }

        [HttpGet]
        [ActionName("Skus")]
        public async Task<M365SkuInfo[]> GetSkus([FromUri]string[] partNumbers = null)
        {
            // partNumbers defaults to null when the query string supplies none, and it is passed
            // to GetSkus unchanged.
            var m365 = await objectProvider.GetWellKnownObjectAsync<IM365Container>(WellKnownDirectoryObject.M365);

            return m365.GetSkus(partNumbers);
        }

        [HttpGet]
        [ActionName("HasTenants")]
        public async Task<bool> HasTenants()
        {
            var m365 = await objectProvider.GetWellKnownObjectAsync<IM365Container>(WellKnownDirectoryObject.M365);

            return m365.HasTenants();
        }
    }
}
