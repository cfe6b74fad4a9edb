/*
 * Asks MediatR for a single mailbox database, identified by its Guid Id and answered with a
 * MailboxDatabaseDto.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetMailboxDatabaseRequest : IRequest<MailboxDatabaseDto>
{
	/// <summary>
	/// Database Id
	/// </summary>
	[Required]
	public Guid Id { get; set; }
}
