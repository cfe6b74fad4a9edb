/*
 * Registers a subclass that adds nothing to the base handler context as the
 * IDirectoryObjectRequestHandlerContext service.
 */
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Configurator.Directory
{
  [ServiceRegistration(typeof(IDirectoryObjectRequestHandlerContext))]
  public class ConfiguratorDirectoryObjectRequestHandlerContext : DirectoryObjectRequestHandlerContext
  {
  }
}
