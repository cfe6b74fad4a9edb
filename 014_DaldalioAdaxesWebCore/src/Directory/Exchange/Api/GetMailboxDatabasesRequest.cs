/*
 * Queries mailbox databases and returns them as a list. It carries three optional arrays, none
 * marked Required: directory object keys, domain names and database Guids.
 */
using System;
using System.Collections.Generic;
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetMailboxDatabasesRequest : IRequest<IList<MailboxDatabaseDto>>
{
	public DirectoryObjectKey[] DirectoryObjects { get; set; }

	public string[] Domains { get; set; }

	public Guid[] Ids { get; set; }
}
