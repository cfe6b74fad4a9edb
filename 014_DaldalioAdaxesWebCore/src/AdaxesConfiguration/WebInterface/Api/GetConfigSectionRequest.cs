using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Api;

/// <summary>
/// Gets configuration sections.
/// </summary>
/// <typeparam name="T">The type of the returned object.</typeparam>
public class GetConfigSectionRequest<T> : IRequest<T>
{
    /// <summary>
    /// Config name.
    /// </summary>
    [FromQuery]
    public string ConfigName { get; set; }
}
