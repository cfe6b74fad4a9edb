/*
 * Serves POST api/utils/recurrencePattern/nextRunTime to authenticated callers, sending the
 * body-bound request through the mediator and returning the DateTime its handler computes.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.Core.Controllers;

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
