namespace Daldalio.Adaxes.Web.Common.AccessControl
{
  using System.Net.Http;

  /// <summary>
  /// Provider that could be used to get authentication utilities.
  /// </summary>
  public interface IAuthenticationUtilsProvider
  {
    /// <summary>
    /// Gets the authentication utilities using HTTP request.
    /// </summary>
    /// <param name="request">The HTTP request message.</param>
    /// <returns>
    /// Authentication utilities.
    /// </returns>
    IAuthenticationUtils GetAuthenticationUtils(HttpRequestMessage request);
  }
}
