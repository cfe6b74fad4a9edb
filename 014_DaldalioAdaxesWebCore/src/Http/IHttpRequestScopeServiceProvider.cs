using System.Net.Http;

namespace Daldalio.Adaxes.Web.Core.Http
{
    /// <summary>
    /// Declares interface for a service provider capable of providing services for a particular
    /// HTTP request.
    /// </summary>
    /// <typeparam name="T">The service type to create.</typeparam>
    public interface IHttpRequestScopeServiceProvider<out T>
    {
        /// <summary>
        /// Returns a service object of type <typeparamref name="T"/>.
        /// </summary>
        /// <param name="request">
        /// The <see cref="HttpRequestMessage"/> associated with the desrired service.
        ///  </param>
        /// <returns>
        /// A <typeparamref name="T"/> service object.
        /// </returns>
        T GetService(HttpRequestMessage request);
    }
}
