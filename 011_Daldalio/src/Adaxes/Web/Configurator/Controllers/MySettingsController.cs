/*
 * Reads and stores settings through the injected IMySettingsPersist, using HttpRequestState to
 * decide whether stored settings apply. Unlike most controllers here, it derives from
 * ControllerBase and calls its dependencies directly instead of going through a mediator.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configurator.MySettings;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Configurator.Controllers
{
    [Route("api/my/settings")]
    [Authorize]
    [ApiController]
    public class MySettingsController : ControllerBase
    {
        private readonly HttpRequestState requestState;
        private readonly IMySettingsPersist settingsPersist;
        
        
        public MySettingsController(
            HttpRequestState requestState, 
            IMySettingsPersist settingsPersist)
        {
            // Both dependencies arrive through constructor injection. A null one throws here, so
            // the actions can use the fields without further checks.
            ExceptionHelper.ThrowIfNull(requestState, nameof(requestState));
            ExceptionHelper.ThrowIfNull(settingsPersist, nameof(settingsPersist));
            
            
            this.requestState = requestState;
            this.settingsPersist = settingsPersist;
        }
        
        
        
        [HttpGet]
        public MySettingsDto Get()
        {
            // A request with no principal, or one whose account is not from a managed domain, gets
            // a default MySettingsDto. Only the remaining case reaches LoadSettings.
            if (requestState.Principal == null || !requestState.Principal.AccountInfo.IsFromManagedDomain)
            {
                return new MySettingsDto();
            }
                
            return settingsPersist.LoadSettings();
        }
        
        
        [HttpPost]
        public OperationResult Set(MySettingsDto value)
        {
            ExceptionHelper.ThrowIfNull(value, nameof(value));
            
            // The OperationResult from the persister is returned to the caller unchanged.
            OperationResult result = settingsPersist.SaveSettings(value);
            
            return result;
        }
    }
}
