using System.Net.Http;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
    /// <summary>
    /// Provides access to the authentication utilities for a particular HTTP request.
    /// </summary>
    public interface IAuthenticationUtilsProvider
    {
        /// <summary>
        /// Returns authentication utilities associated with the specified request.
        /// </summary>
        IAuthenticationUtils GetAuthenticationUtils(HttpRequestMessage request);
    }
}
