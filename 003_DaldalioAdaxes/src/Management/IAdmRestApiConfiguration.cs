using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Management
{
  /// <summary>
  /// The configuration object of the REST API client application, as returned by
  /// <see cref="IAdmClientAppContainer.RestApi"/>.
  /// </summary>
  public interface IAdmRestApiConfiguration : IAdmTop
  {
  }
}
