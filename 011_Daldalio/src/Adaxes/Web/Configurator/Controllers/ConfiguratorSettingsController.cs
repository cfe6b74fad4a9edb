/*
 * Serves reading and writing of the configurator settings on one route. GET has no Authorize
 * attribute and reads through the injected settings provider. POST requires authorization, binds
 * the well-known Web UI configuration container for each request and stores the posted settings
 * through it.
 */
using System;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configurator.Configuration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Configurator.Controllers
{
  [Route("api/configurations/configurator")]
  [ApiController]
  public class ConfiguratorSettingsController : ControllerBase
  {
    private readonly IDirectoryObjectProvider admObjectProvider;
    private readonly IWebUIConfiguratorSettingsProvider configuratorSettingsProvider;
    public ConfiguratorSettingsController(IDirectoryObjectProvider admObjectProvider, IWebUIConfiguratorSettingsProvider configuratorSettingsProvider)
    {
      ExceptionHelper.ThrowIfNull(admObjectProvider, nameof(admObjectProvider));
      ExceptionHelper.ThrowIfNull(configuratorSettingsProvider, nameof(configuratorSettingsProvider));

      this.admObjectProvider = admObjectProvider;
      this.configuratorSettingsProvider = configuratorSettingsProvider;
    }

    [HttpGet]
    public Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguratorSettings GetConfiguratorSettings()
    {
      //For backward compatibility in case of running Configurator with old version of DLLs
      try
      {
        return configuratorSettingsProvider.GetConfiguratorSettings();
      }
      catch (NotSupportedException)
      {
        // If the provider throws NotSupportedException, a settings object constructed with false
        // is returned instead of an error.
        return new Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguratorSettings(false);
      }
    }

    [HttpPost]
    [Authorize]
    public async Task<OperationResult> UpdateConfiguratorSettings([FromBody] Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguratorSettings bodyData)
    {
      // A missing or unparsable body throws here instead of producing a failed OperationResult.
      if (bodyData == null)
        throw new ArgumentNullException(nameof(bodyData));

      // The container is fetched asynchronously on every call and never cached in the controller.
      var config = await GetConfigurationContainer();
      // The container's OperationResult is passed back to the client unchanged.
      return await config.SetConfiguratorSettings(bodyData);
    }

    #region helpers

    /// <summary>
    /// Resolves the container as the well-known WebUIConfigurationContainer object, typed to the
    /// Web UI configuration container interface.
    /// </summary>
    private Task<Core.AdaxesConfiguration.WebInterface.IWebInterfaceConfigurationDirectoryContainer> GetConfigurationContainer() =>
        admObjectProvider.GetWellKnownObjectAsync<Core.AdaxesConfiguration.WebInterface.IWebInterfaceConfigurationDirectoryContainer>(Daldalio.Adaxes.Models.WellKnownDirectoryObject.WebUIConfigurationContainer);
    #endregion
  }
}
