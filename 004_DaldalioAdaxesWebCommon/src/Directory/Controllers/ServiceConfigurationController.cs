/*
 * Exposes read-only endpoints that tell the client whether SMS, email and web UI settings exist on
 * the service. Each endpoint loads a well-known directory object through the object provider and
 * wraps the result in a small model. The SMS and email models also carry the service's DNS host
 * name.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
    [ApiController]
    [Route("api/serviceConfiguration")]
    public class ServiceConfigurationController : ControllerBase
    {
        private readonly IDirectoryObjectProvider admObjectProvider;
        private readonly IAdaxesService admService;

        /// <summary>
        /// Both dependencies are validated before assignment, so a missing registration fails when
        /// the controller is constructed.
        /// </summary>
        public ServiceConfigurationController(IDirectoryObjectProvider admObjectProvider, IAdaxesService admService)
        {
            ExceptionHelper.ThrowIfNull(admObjectProvider, nameof(admObjectProvider));
            ExceptionHelper.ThrowIfNull(admService, nameof(admService));

            this.admObjectProvider = admObjectProvider;
            this.admService = admService;
        }

        [HttpGet("smsSettings")]
        [Authorize]
        public async Task<SmsSettingsModel> GetSmsSettings()
        {
            // There is no try block here, so a failure while loading or reading the service
            // settings propagates to the caller.
            var sendSmsOpsWrapper = (await this.admObjectProvider.GetWellKnownObjectAsync(Adaxes.Models.WellKnownDirectoryObject.ServiceSettings)).As<ISendSmsOps>();
            bool isConfigured = sendSmsOpsWrapper.IsSmsSettingsConfigured();
            int messageMaxLength = sendSmsOpsWrapper.GetMessageMaxLength();
            string mobileNumberPropertyName = sendSmsOpsWrapper.MobileNumberPropertyName;
            return new SmsSettingsModel(isConfigured, messageMaxLength, mobileNumberPropertyName, this.admService.DnsHostName);
        }

        [HttpGet("emailSettings")]
        [Authorize]
        public async Task<MailSettingsModel> GetEmailSettings()
        {
            bool isConfigured;
            try
            {
                // Loads the service settings object typed as IAdaxesServiceSettings, to read its
                // mail configuration flag.
                var adaxesSettings = (await this.admObjectProvider.GetWellKnownObjectAsync<IAdaxesServiceSettings>(Adaxes.Models.WellKnownDirectoryObject.ServiceSettings));
                isConfigured = adaxesSettings.AreMailSettingsConfigured;
            }
            catch (System.Exception)
            {
                // Any exception while reading the settings makes this endpoint report mail as
                // configured.
                isConfigured = true;
            }

            return new MailSettingsModel(isConfigured, this.admService.DnsHostName);
        }


        [HttpGet("webUISettings")]
        [Authorize]
        public async Task<WebUISettingsModel> GetWebUISettings()
        {
            bool isConfigured;
            try
            {

                // Searches the web UI settings container for child objects of type
                // adm-WebUISettings.
                IDirectoryObject webApplicationsContainer = (await this.admObjectProvider.GetWellKnownObjectAsync(Adaxes.Models.WellKnownDirectoryObject.WebUISetting));
                IDirectorySearcher webApplicationSearcher = webApplicationsContainer.FindChildObject(false);
                webApplicationSearcher.Criteria = new Adaxes.Directory.Criteria.Criteria()
                    .AddType("adm-WebUISettings", (CriteriaItem)null);
                // Only the existence of one object matters, so the search stops after the first
                // match.
                webApplicationSearcher.SizeLimit = 1;
                webApplicationSearcher.CreateObjectParameters = new CreateDirectoryObjectDtoParameters();

                using (IDirectorySearchResultIterator iterator = webApplicationSearcher.Execute())
                {
                    // Configured means the search returned at least one result.
                    isConfigured = (await iterator.GetAllAsync()).Length > 0;
                }
            }
            catch (System.Exception)
            {
                // Unlike the email endpoint, a failure here reports the web UI as not configured.
                isConfigured = false;
            }

            return new WebUISettingsModel(isConfigured);
        }
    }
}
