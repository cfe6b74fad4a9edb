/*
 * Asks for the next mailbox database for one directory object, with an optional array of allowed
 * database Guids.
 */
using System;
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetNextMailboxDatabaseRequest : DirectoryObjectRequestBase, IRequest<MailboxDatabaseDto>
{
	public Guid[] AllowedDatabases { get; set; }
}
