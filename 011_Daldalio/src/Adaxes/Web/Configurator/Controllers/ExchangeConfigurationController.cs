/*
 * Serves mailbox database data to authenticated callers by forwarding bound request objects to
 * Mediator.Send. It returns one database by route id, or a list for a posted query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;


namespace Daldalio.Adaxes.Web.Configurator.Controllers
{
    [Route("api/exchangeConfiguration")]
    [Authorize]
    [ApiController]
    public class ExchangeConfigurationController : MediatorApiController
    {
        /// <summary>
        /// The {id} route segment is bound onto the request object's matching property, so the
        /// request reaches the handler already carrying the id.
        /// </summary>
        [HttpGet("mailboxDatabases/{id}")]
        public Task<MailboxDatabaseDto> GetMailboxDatabase([FromRoute] GetMailboxDatabaseRequest request) =>
            Mediator.Send(request);

        [HttpPost("mailboxDatabases/query")]
        public Task<IList<MailboxDatabaseDto>> GetMailboxDatabases(GetMailboxDatabasesRequest request) =>
            Mediator.Send(request);
        
    }
    
    
}
