/*
 * Checks a request's signature against an RSA public key and reports whether it matches.
 */
using System.Web;
using Daldalio.Adaxes.Web.Core.AccessControl;
namespace Daldalio.Adaxes.Web.Common.AccessControl
{
  public interface IDigitalSignatureVerificator
  {
    bool Verify(HttpRequestBase request, RsaPublicKey key);
  }
}
