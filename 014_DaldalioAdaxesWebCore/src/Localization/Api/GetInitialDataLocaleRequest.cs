/*
 * Request for the client's locale data wrapped in a cached-value result, taking a hash from the
 * query in addition to the preferred language and the Accept-Language header.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Localization.Dto;

namespace Daldalio.Adaxes.Web.Core.Localization.Api;

public class GetInitialDataLocaleRequest : IRequest<CachedValueDto<ClientLocaleInfoDto>>
{
    [FromQuery]
    public string? Hash { get; set; }

    [FromQuery(Name = "language")]
    public string? PreferredLanguage { get; set; }

    [FromHeader(Name = "Accept-Language")]
    public string? AcceptLanguage { get; set; }
}
