/*
 * Fetches one expansion server by string Id. Model validation treats a null or empty Id as
 * invalid.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetExpansionServerRequest : IRequest<ExchangeConfigurationObjectDto>
{
    /// <summary>
    /// Expansion Server ID
    /// </summary>
    [Required]
    public string Id { get; set; }
}
