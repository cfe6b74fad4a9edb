/*
 * MediatR request for one address book policy, identified by a required string Id.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetAddressBookPolicyRequest : IRequest<ExchangeConfigurationObjectDto>
{
    [Required]
    public string Id { get; set; }
}
