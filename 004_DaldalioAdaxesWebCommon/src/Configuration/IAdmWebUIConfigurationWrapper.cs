/*
 * Members exposed by any web interface configuration wrapper: name, enabled flag and kind, the
 * sign-in settings groups, web-server access control, a Usn number and built translations.
 */
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Utils.Localization;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
  /// <summary>
  /// Represents configuration collection wrapper.
  /// </summary>
  public interface IAdmWebUIConfigurationWrapper : IAdmTopWrapper
  {
    /// <summary>
    /// Configuration name
    /// </summary>
    string ConfigurationName { get; }

    /// <summary>
    /// Gets the enabled.
    /// </summary>
    bool Enabled { get; set; }

    /// <summary>
    /// Configuration type
    /// </summary>
    WebUIConfigurationType ConfigurationType { get; }

    /// <summary>
    /// Access rules for web servers. Type configurations add AccessControlForUsers for per-user
    /// rules.
    /// </summary>
    AccessControlSettings AccessControlForWebServers { get; }

    SignInUsernameSettings SignInUsernameSettings { get; }

    SignInAutoLogonSettings SignInAutoLogonSettings { get; }

    SignInBruteForceProtectionSettings SignInBruteForceProtectionSettings { get; }

    SignInPageCustomizationSettings SignInPageCustomizationSettings { get; }

    long GetUsnNumber();

    TranslationCollection BuildTranslations();
  }
}
