/*
 * Request for a single ActiveSync policy, identified by a required Id and answered with a
 * configuration object.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api
{
    public class GetActiveSyncPolicyRequest : IRequest<ExchangeConfigurationObjectDto>
    {
        [Required]
        public string Id { get; set; }
    }
}
