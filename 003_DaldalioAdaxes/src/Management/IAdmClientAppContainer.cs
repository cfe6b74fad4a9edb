/*
 * An IAdmTop container exposing the REST API configuration, the Admc object and a ping.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Castle.Core;

namespace Daldalio.Adaxes.Management
{
  public interface IAdmClientAppContainer : IAdmTop
  {
    IAdmRestApiConfiguration RestApi { get; }

    IAdmTop Admc { get; }

		void PingIAdmClientAppContainer();
  }
}
