/*
 * Request for the client's locale data, taking an optional preferred language from the query and
 * the raw Accept-Language header.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.Localization.Dto;

namespace Daldalio.Adaxes.Web.Core.Localization.Api;

public class GetInitialDataLocaleFallbackRequest : IRequest<ClientLocaleInfoDto>
{
    [FromQuery(Name = "language")]
    public string? PreferredLanguage { get; set; }

    [FromHeader(Name = "Accept-Language")]
    public string? AcceptLanguage { get; set; }
}
