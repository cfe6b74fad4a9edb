using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Core;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
  using System.Net.Http;

  /// <summary>
  /// Builds the principal for a request under the given configuration; the principal has no user
  /// when the request is not authenticated.
  /// </summary>
  public interface IUserPrincipalFactory
  {
    /// <summary>
    /// Creates user principal for specified HTTP request message.
    /// </summary>
    /// <param name="request">HTTP request message.</param>
    /// <param name="configuration">User interface configuration.</param>
    /// <param name="adaxesService">Adaxes service interface.</param>
    /// <returns>User principal for authenticated user.</returns>
    Task<IUserPrincipal> CreatePrincipalAsync(
      HttpRequestMessage request,
      WebUIConfiguration configuration,
      IAdaxesService adaxesService);
  }
}
