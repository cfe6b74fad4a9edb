using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.Core.Configuration.Api
{
    /// <summary>
    /// Base request for getting a section of WebUI configuration.
    /// </summary>
    /// <typeparam name="T">Type of the response.</typeparam>
    public class GetConfigSectionRequest<T> : IRequest<T>
    {
        /// <summary>
        /// Name of WebUI configuration.
        /// </summary>
        [FromQuery]
        public string ConfigName { get; set; }
    }
}
