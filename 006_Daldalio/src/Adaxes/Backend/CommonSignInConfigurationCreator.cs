/*
 * Builds the built-in common sign-in page configuration. CreateConfigDtoCore puts together a
 * CommonSignInConfigurationDto from static helpers, and each helper returns a new DTO filled with
 * fixed defaults. The base CreateConfigDto then adds the shared description, links, logo and
 * colors. Several helpers are internal, so code outside this class can reuse the same defaults.
 */
using System;
using System.Linq;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.TopLevelElements;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Backend
{
internal class CommonSignInConfigurationCreator : BuiltinWebInterfaceConfigurationCreatorBase
{
/// <summary>
/// The base class uses this Name both as the CN of the created object and, through
/// CreateConfigDtoCore, as the DTO's Name.
/// </summary>
protected override string Name => "CommonSignIn";
protected override string ObjectClass => ObjectClassNames.AdmWebUICommonSignInConfiguration;
protected override Guid BuiltInObjectId => Management.WebInterfaceConstants.CommonSignInPageBuiltInConfigurationId;

protected override string Description => "Configuration.DescriptionBuiltinCommonSignIn";

protected override WebInterfaceConfigurationDtoBase CreateConfigDtoCore()
{

// The configuration starts enabled, and every section is filled in, so no part of the serialized
// JSON is left null apart from values the helpers set that way.
return new CommonSignInConfigurationDto()
{
Name = Name,
Enabled = true,
WebInterfaceSelection = CreateWebInterfaceSelection(),
AutoLogon = CreateAutoLogon(),
BruteForceProtection = CreateBruteForceProtection(),
SignInUsernameSettings = CreateSignInUsernameSettings(),
SignInPasswordSelfService = CreateSignInPasswordSelfService(),
AccessControlForWebServers = CreateAccessControlForServers(),
AdvancedParameters = CreateAdvancedParameters(),
};
}

internal static AutoLogonSettingsDto CreateAutoLogon()
{
// Auto logon is off, but TotpSettings is still a non-null empty object, so code that reads it
// needs no null check.
return new AutoLogonSettingsDto
{
LogonType = AutoLogonType.Disabled,
TotpSettings = new SignInTotpSettingsDto()
};
}

internal static BruteForceProtectionSettingsDto CreateBruteForceProtection()
{
// Captcha and response delay are on, with the delay starting after 2 attempts; the security
// question is off, but its attempt count, question text and answer template "%employeeID%" are
// preset, so enabling it only takes the flag.
return new BruteForceProtectionSettingsDto
{
Enabled = true,
CaptchaEnabled = true,
DelayResponseEnabled = true,
DelayResponseAttemptsCount = 2,
SecurityQuestionEnabled = false,
SecurityQuestionAttemptsCount = 5,
SecurityQuestionText = "Configuration.BruteForceProtectionDefaultQuestion",
SecurityQuestionAnswer = "%employeeID%",
ShowGenericErrorMessageEnabled = false,
InvalidLoginWarningLimit = 10000
};
}

internal static SignInUsernameSettingsDto CreateSignInUsernameSettings()
{
// UsernameProperties starts as an empty array rather than null.
return new SignInUsernameSettingsDto
{
DefaultDomainEnabled = true,
RememberUsername = true,
UsernameProperties = Array.Empty<string>()
};
}

private static WebInterfaceSelectionSettingsDto CreateWebInterfaceSelection()
{
// Manual selection offers all web interfaces and preselects the self-service one by the string
// form of its id; the auto-selection block is filled in with no rules and Error as the fallback,
// but it applies only if Type is changed.
return new WebInterfaceSelectionSettingsDto
{
Type = WebInterfaceRedirectionType.Manual,
ManualSelection = new WebInterfaceSelectionSettingsManualDto
{
AvailabilityOption = AvailableWebInterfacesMode.All,
DefaultWebInterfaceEnabled = true,
DefaultWebInterface = Management.WebInterfaceConstants.SelfServiceConfigurationId.ToString(),
RememberSelectedWebInterface = true,
AllowedOnly = Array.Empty<string>(),
DeniedOnly = Array.Empty<string>()
},
AutoSelection = new WebInterfaceSelectionSettingsAutoDto
{
AutoSelectionType = AutoRedirectionType.Rules,
Rules = Array.Empty<WebInterfaceSelectionRuleDto>(),
WhenAutoSelectionFails = RedirectionFallbackType.Error,
AutoSelectionErrorMessage = null
}
};
}

private static PasswordSelfServiceSettingsDto CreateSignInPasswordSelfService()
{
// Forgot-password is on, with password generation and spell-out enabled and an empty custom
// message object.
return new PasswordSelfServiceSettingsDto
{
ForgotPasswordEnabled = true,
Settings = new PasswordSelfServiceComponentSettingsDto
{
GenerateEnabled = true,
SpelloutEnabled = true,
CustomMessage = new Models.WebApp.WebInterfaceConfiguration.Common.ConfigurableTextDto()
}
};
}

internal static AccessControlSettingsDto CreateAccessControl()
{
return new AccessControlSettingsDto
{
Type = AccessControlType.AllowAll,
AllowedSpecificItems = Array.Empty<DirectoryObjectReferenceDto>(),
DeniedSpecificItems = Array.Empty<DirectoryObjectReferenceDto>()
};
}

internal static AccessControlForServersSettingsDto CreateAccessControlForServers()
{
// AllowAll with empty allowed and denied lists lets every web server through; the lists would
// matter only under another access control type.
return new AccessControlForServersSettingsDto
{
Type = AccessControlType.AllowAll,
AllowedSpecificItems = Array.Empty<Models.WebApp.WebInterfaceConfiguration.Common.AccessControlForServersItemDto>(),
DeniedSpecificItems = Array.Empty<Models.WebApp.WebInterfaceConfiguration.Common.AccessControlForServersItemDto>()
};
}
}
}
