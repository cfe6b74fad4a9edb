using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
  /// <summary>
  /// A per-type portal configuration with display name, priority and user access rules.
  /// </summary>
  public interface IAdmWebUITypeConfigurationWrapper
    : IAdmWebUIConfigurationWrapper
  {
    /// <summary>
    /// Gets the display name.
    /// </summary>
    string DisplayName { get; set; }
    /// <summary>
    /// Gets the priority.
    /// </summary>
    int Priority { get; set; }
    /// <summary>
    /// Gets the WebUI type id.
    /// </summary>
    string WebUITypeId { get; }

    bool IsSelfPasswordResetEnabled { get; }
    bool IsSignInUseCommonSettingsEnabled { get; }

    AccessControlSettings AccessControlForUsers { get; }

    WebUITypeConfiguration GetConfiguration();
    Task<OperationResult> ModifyConfigurationAsync(
      WebUITypeConfigurationParameters modifications);
    /// <summary>
    /// Copies these settings into another wrapper.
    /// </summary>
    void CopyTo(IAdmWebUITypeConfigurationWrapper destinationWrapper);
  }
}
