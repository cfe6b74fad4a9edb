/*
 * Exposes, under api/exchangeQueries, a GET endpoint that returns the mailbox databases for the
 * domains listed in the query string. The lookup is delegated to the base controller, which
 * receives the directory, host restriction, service and managed-domain dependencies passed through
 * the constructor.
 */
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Common.Directory.Controllers;

namespace Daldalio.Adaxes.Web.Configurator.Controllers;

[Route("api/exchangeQueries")]
public class ExchangeQueriesController : ExchangeQueriesBaseController
{
	public ExchangeQueriesController(
		IDirectoryObjectProvider directoryObjectProvider, 
		IHostAppOperationsSettings hostAppRestrictions, 
		IAdaxesService adaxesService, 
		IManagedDomainsUtils managedDomainsUtils) 
		: base(directoryObjectProvider, hostAppRestrictions, adaxesService, managedDomainsUtils)
	{
	}

	#region Mailbox

	[HttpGet("mailboxStorages")]
	public virtual async Task<MailboxDatabaseDto[]> GetMailboxStorages([FromQuery] string[] domains)
	{
		var response = await GetMailboxStoragesForDomains(domains);
		return response;
	}

	#endregion
}
