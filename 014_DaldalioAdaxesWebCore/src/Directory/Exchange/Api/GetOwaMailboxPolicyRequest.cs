/*
 * Gets one OWA mailbox policy by string Id. Model validation rejects a null or empty Id.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetOwaMailboxPolicyRequest : IRequest<ExchangeConfigurationObjectDto>
{
	/// <summary>
	/// OWA Mailbox Policy ID
	/// </summary>
	[Required]
	public string Id { get; set; }
}
