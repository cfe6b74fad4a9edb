/*
 * Copies settings between a directory IAdmWebUIConfiguration and WebUIConfigurationParameters in
 * either direction, filling a target the caller supplies.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
  public interface IConfigurationConverter
  {
    void ConvertFromAdmConfiguration(
      IAdmWebUIConfiguration source,
      WebUIConfigurationParameters target);
    void ConvertToAdmConfiguration(
      WebUIConfigurationParameters source,
      IAdmWebUIConfiguration target);
  }
}
