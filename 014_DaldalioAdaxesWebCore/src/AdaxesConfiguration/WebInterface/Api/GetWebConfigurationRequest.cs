using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Api;

/// <summary>
/// Gets web UI configuration.
/// </summary>
public class GetWebConfigurationRequest : IRequest<WebInterfaceConfigurationBase>
{
    /// <summary>
    /// Specifies UI configuration ID. If this equals "&lt;REST API&gt;", then actually client app configuration is fetched.
    /// </summary>
    [Required]
    [FromRoute]
    public string Id { get; set; }

    /// <summary>
    /// Indicates whether content for initial page should be returned.
    /// </summary>
    [FromQuery]
    public bool Initial { get; set; }
}
