/*
 * Returns the custom commands from the configuration queries as DTOs for authorized callers only,
 * since Authorize is set on the class. Disabled commands are included only when the query string
 * asks for them.
 */
using System.Collections.Generic;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using CustomCommandDto = Daldalio.Adaxes.Models.WebApp.CustomCommandDto;

namespace Daldalio.Adaxes.Web.Configurator.Controllers
{
  [Authorize]
  [Route("api/customCommands")]
  [ApiController]
  public class CustomCommandsController : ControllerBase
  {
    private readonly IAdaxesConfigurationQueries configurationQueriesWrapper;

    public CustomCommandsController(IAdaxesConfigurationQueries configurationQueriesWrapper)
    {
      if (configurationQueriesWrapper == null)
        throw new System.ArgumentNullException(nameof(configurationQueriesWrapper));
      this.configurationQueriesWrapper = configurationQueriesWrapper;
    }

    [HttpGet]
    public CustomCommandDto[] GetCustomCommand([FromQuery] bool includeDisabled = false)
    {
      // The flag is inverted before the call: with the default includeDisabled=false the query
      // receives true.
      ICustomCommandInfo[] customCommands = configurationQueriesWrapper.GetCustomCommandsInfo(!includeDisabled);
      // Each command maps to exactly one DTO, so the list is sized to the array length and keeps
      // the query's order.
      List<CustomCommandDto> result = new List<CustomCommandDto>(customCommands.Length);
      foreach (ICustomCommandInfo customCommand in customCommands)
      {
        result.Add(customCommand.GetDto());
      }
      return result.ToArray();
    }
  }
}
