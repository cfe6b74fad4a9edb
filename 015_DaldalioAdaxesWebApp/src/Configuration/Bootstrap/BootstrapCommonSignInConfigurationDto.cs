/*
 * Builds the client bootstrap payload for the common sign-in configuration. The base InitFrom
 * copies the shared naming, sign-in, logo, colors, pre-auth and advanced fields. This override
 * then sets the theme, execution log and idle period to fixed values and adds the web-interface
 * selection and password self-service settings. Create is the entry point. InitFrom casts its
 * argument to CommonSignInConfiguration, so any other configuration type throws an
 * InvalidCastException.
 */
namespace Daldalio.Adaxes.Web.App.Configuration.Bootstrap;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;


public class BootstrapCommonSignInConfigurationDto : BootstrapWebInterfaceConfigurationBaseDto
{
    /// <summary>
    /// A fixed idle sign-out period for the sign-in page that replaces any value from the stored
    /// configuration.
    /// </summary>
    private const int commonSignInSignOutIdlePeriod = 1;

    public WebInterfaceRedirectionType WebUISelectionType { get; set; }

    public WebInterfaceSelectionSettingsManualDto ManualSelection { get; set; }

    public bool ForgotPasswordEnabled { get; set; }

    public PasswordSelfServiceComponentSettingsDto PasswordSelfServiceSettings { get; set; }

    public override WebInterfaceConfigurationType Type => WebInterfaceConfigurationType.CommonSignIn;

    protected override void InitFrom(WebInterfaceConfigurationBase configBase)
    {
        ExceptionHelper.ThrowIfNull(configBase, nameof(configBase));
        // The base call comes first because it fills the shared fields. The base does not set
        // Theme, ExecutionLog or SignOutIdlePeriod, so the values below are the only ones these
        // fields receive.
        base.InitFrom(configBase);

        this.Theme = new()
        {
            AllowDarkMode = true,
        };

        var commonSignInConfiguration = (CommonSignInConfiguration)configBase;

        // The execution log is never shown on the sign-in page. The expand mode is still set to
        // give the client a complete object.
        this.ExecutionLog = new ()
        {
            DisplayMode = ExecutionLogDisplayMode.Never,
            ExpandMode = ExecutionLogExpandMode.Always,
        };
        this.SignOutIdlePeriod = commonSignInSignOutIdlePeriod;

        // These four lines dereference WebInterfaceSelection and SignInPasswordSelfService, so
        // both must be non-null.
        this.WebUISelectionType = commonSignInConfiguration.WebInterfaceSelection.Type;
        this.ManualSelection = commonSignInConfiguration.WebInterfaceSelection.ManualSelection;
        this.ForgotPasswordEnabled = commonSignInConfiguration.SignInPasswordSelfService.ForgotPasswordEnabled;
        this.PasswordSelfServiceSettings = commonSignInConfiguration.SignInPasswordSelfService.Settings;
    }

    /// <summary>
    /// Throws on null before InitFrom runs.
    /// </summary>
    public static BootstrapCommonSignInConfigurationDto Create(CommonSignInConfiguration configuration)
    {
        ExceptionHelper.ThrowIfNull(configuration, nameof(configuration));
        var dto = new BootstrapCommonSignInConfigurationDto();
        dto.InitFrom(configuration);
        return dto;
    }
}
