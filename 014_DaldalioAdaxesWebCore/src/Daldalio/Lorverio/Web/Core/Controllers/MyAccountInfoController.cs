using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Lorverio.Web.Core.AccessControl.Api;
using Daldalio.Lorverio.Web.Core.AccessControl.Dto;

namespace Daldalio.Lorverio.Web.Core.Controllers;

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
