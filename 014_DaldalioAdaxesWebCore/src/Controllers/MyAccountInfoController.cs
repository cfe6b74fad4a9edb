/*
 * Serves GET api/my/accountInfo to authenticated callers by sending a parameterless
 * GetMyAccountInfoRequest through the mediator and returning its AccountInfoDto.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.AccessControl.Api;
using Daldalio.Adaxes.Web.Core.AccessControl.Dto;

namespace Daldalio.Adaxes.Web.Core.Controllers;

[Authorize]
[Route("api/my/accountInfo")]
[ApiController]
public class MyAccountInfoController : MediatorApiController
{
    [HttpGet]
    public Task<AccountInfoDto> Get()
    {
        GetMyAccountInfoRequest request = new();
        
        return Mediator.Send(request);
    }
}
