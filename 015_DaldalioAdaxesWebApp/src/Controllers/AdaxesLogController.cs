using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging.Api;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Controllers;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.App.Controllers
{
    /// <summary>
    /// Every action needs a signed-in user and the REST configuration type. Each one also refuses
    /// when reports are disabled on the host.
    /// </summary>
    [Authorize] // use default policy
    [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
    [ApiController]
    [Route("api/adaxesLog")]
    public class AdaxesLogController : MediatorApiController
    {
        private readonly IHostAppOperationsSettings hostAppSettings;

        public AdaxesLogController(IHostAppOperationsSettings hostAppSettings)
        {
            this.hostAppSettings = hostAppSettings;
        }

        [HttpGet("records/{id}")]
        public Task<LogRecordDto> GetLogRecord(GetLogRecordRequest request)
        {
            // The check runs before dispatch, so no handler is reached while reports are off.
            if (!hostAppSettings.ReportsEnabled)
            {
                throw new ActionNotAllowedException();
            }
            
            return Mediator.Send(request);
        }

        /// <summary>
        /// Uses POST so the set of ids travels in the body.
        /// </summary>
        [HttpPost("records/getByIds")]
        public Task<LogRecordDto[]> GetLogRecords(GetLogRecordsRequest request)
        {
            if (!hostAppSettings.ReportsEnabled)
            {
                throw new ActionNotAllowedException();
            }

            return Mediator.Send(request);

        }
    }
}
