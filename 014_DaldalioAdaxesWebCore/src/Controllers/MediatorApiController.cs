/*
 * Gives derived controllers an IMediator, resolved from the request's services on first use and
 * then cached, unless SetMediator supplied one earlier.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.Core.Controllers;

public abstract class MediatorApiController : ControllerBase
{
    protected IMediator Mediator => mediator ??= (IMediator)ControllerContext.HttpContext.RequestServices.GetService(typeof(IMediator))!;

    internal void SetMediator(IMediator value)
    {
        this.mediator = value;
    }

    private IMediator? mediator;
}
