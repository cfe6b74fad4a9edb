using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Lorverio.Web.Core.Directory.Api;

namespace Daldalio.Lorverio.Web.Core.Controllers;

[Authorize]
[Route("api/utils/recurrencePattern")]
[ApiController]
public class RecurrencePatternController : MediatorApiController
{
    [HttpPost("nextRunTime")]
    public Task<DateTime> CalculateNextRunTime(CalculateRecurrencePatternNextRunTimeRequest request)
    {
        return Mediator.Send(request);
    }
}
