using MediatR;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Api;

/// <summary>
/// A request to check whether a configuration has an action.
/// </summary>
public class GetConfigurationHasActionRequest : IRequest<bool>
{
    /// <summary>
    /// Gets or sets a configurationName.
    /// </summary>
    public string ConfigurationName { get; set; } = default!;

    /// <summary>
    /// Gets or sets a actionName.
    /// </summary>
    public string ActionName { get; set; } = default!;
}
