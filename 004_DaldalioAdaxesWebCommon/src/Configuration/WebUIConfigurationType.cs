/*
 * Kinds of web interface configuration: the common sign-in page, a web interface type, or the
 * configurator.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration
{
  public enum WebUIConfigurationType
  {
    CommonSignInPage,
    WebUIType,
    Configurator,
  }
}
