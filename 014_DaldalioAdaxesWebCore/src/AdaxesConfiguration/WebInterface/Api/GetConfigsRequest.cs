using System.Collections.Generic;
using MediatR;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Dto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Api;

/// <summary>
/// Gets list of available UI configurations.
/// </summary>
public class GetConfigsRequest() : IRequest<IList<WebuiConfigDto>>;
