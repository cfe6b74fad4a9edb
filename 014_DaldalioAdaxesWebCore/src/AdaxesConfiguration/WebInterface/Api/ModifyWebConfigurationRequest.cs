/*
 * MediatR request that replaces a web UI configuration: the target ID is bound from the route, the
 * new configuration from the required request body, and the request is answered with an
 * OperationResult.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Api;

public class ModifyWebConfigurationRequest : IRequest<OperationResult>
{
    /// <summary>
    /// Specifies UI configuration ID.
    /// </summary>
    [FromRoute]
    public string Id { get; set; }

    /// <summary>
    /// New configuration dto.
    /// </summary>
    [FromBody]
    [Required]
    public WebInterfaceConfigurationDtoBase Config { get; set; }
}
