/*
 * Entry point to the web interface configurations. It looks up a configuration by name, a built-in
 * one by id, the common sign-in page or all type configurations. It also creates type
 * configurations and reads or writes configurator settings.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
  public interface IAdmWebUIConfigurationContainerWrapper : IAdmTopWrapper
  {
    IDirectoryChangesTracker DirectoryChangesTracker { get; }
    IAdmWebUIConfigurationWrapper GetConfigurationWrapper(string configurationName);
    IAdmWebUIConfigurationWrapper GetBuiltInConfigurationWrapper(string configurationId);
    IAdmWebUICommonSignInConfigurationWrapper GetCommonSignInPageWrapper();
    IAdmWebUITypeConfigurationWrapper[] GetWebUITypeWrappers();
    Task<OperationResult> CreateWebUITypeConfigurationAsync(
      string name,
      string prototypeConfigurationId,
      string displayName,
      int priority,
      bool enabled);
    WebUIConfiguratorSettings GetConfiguratorSettings();
    Task<OperationResult> SetConfiguratorSettingsAsync(WebUIConfiguratorSettings settings);
    long GetUsnNumber();
  }
}
