/*
 * Forms the shared base for creators of built-in web-interface configuration objects.
 * InitializeBuiltinObject binds to the web UI configuration container and creates the object only
 * when it is missing. CreateBuiltinObject creates a child object of the subclass's ObjectClass,
 * builds the DTO, serializes it to JSON and loads that JSON into the new object. CreateConfigDto
 * calls the subclass's CreateConfigDtoCore and then overwrites the fields that every configuration
 * shares. GetBuiltinConfigurationCreators maps each well-known configuration GUID to its creator.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.TopLevelElements;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils.Json;


namespace Daldalio.Adaxes.Backend
{
internal abstract class BuiltinWebInterfaceConfigurationCreatorBase : BuiltinConfigObjectCreator
{
public const string PhoneLinkPrefixDefault = "tel:";

protected abstract string ObjectClass { get; }
protected abstract Guid BuiltInObjectId { get; }
protected abstract string Description { get; }

/// <summary>
/// A subclass may return null; in that case CreateConfigDto returns null and skips the shared
/// defaults.
/// </summary>
protected abstract WebInterfaceConfigurationDtoBase CreateConfigDtoCore();

public override void InitializeBuiltinObject(Guid configObjectGuid)
{
// The bind runs outside the try block, so a bind failure goes to the caller, while failures in the
// existence check or the creation are only logged.
var container = (IADsContainer)AdmObjectBinder.BindToObject(BackendInfo.GetContainerPath("WebUIConfigurationContainer"));
try
{
if (!IsBuiltinObjExist("WebUIConfigurationContainer", configObjectGuid))
{
// configObjectGuid is used only for the existence check; the new object is named after the
// subclass's Name.
CreateBuiltinObject(container, configObjectGuid, Name, null);
}
}
catch (Exception ex)
{
LogCreateBuiltinObjectError(ex, Utils.SystemLog.LogMessagesService.ErrorCreateWebUiType, Name);
}
}

protected override IAdmObject CreateBuiltinObject(
IADsContainer container,
Guid configObjectGuid,
string configObjectName,
IAdmObject objectToRestore)
{
// The relative name is CN set to configObjectName, and it is created under the container passed
// in.
var rdnProp = new Rdn(Ldap.AttributeNames.CN, configObjectName).ToString();
IAdmTop obj = (IAdmTop)container.Create(ObjectClass, rdnProp);

WebInterfaceConfigurationDtoBase configDto = CreateConfigDto();

// Casting to the JSON configuration interface lets the whole serialized DTO be loaded in a single
// FromJson call.
var jsonConfig = (IAdmConfigObjectJson)obj;
string jsonConfigStr = JsonSerializationHelper.Serialize(
configDto);

jsonConfig.FromJson(null, jsonConfigStr);

return (IAdmObject)obj;
}


public WebInterfaceConfigurationDtoBase CreateConfigDto()
{
var dto = CreateConfigDtoCore();
if (dto == null)
{
return dto;
}
// These assignments replace whatever CreateConfigDtoCore set for the same fields, so subclasses
// can't customize them through the core method.
dto.InitialBuiltInId = BuiltInObjectId;
dto.Description = Description;
// The help link starts disabled with an empty URL; the support link points to "#/Support", and the
// virtual IsSupportLinkEnabled decides whether it is enabled.
dto.HelpAndSupportLinks = new HelpSupportLinkSettingsDto
{
HelpLink = new LinkElementSettingsDto
{
Enabled = false,
HintText = string.Empty,
NewWindow = false,
Text = "Configuration.Help",
Url = string.Empty
},
SupportLink = new LinkElementSettingsDto
{
Enabled = IsSupportLinkEnabled(),
HintText = string.Empty,
NewWindow = false,
Text = "Configuration.Support",
Url = "#/Support"
}
};
dto.SignInPageCustomization = new SignInPageCustomizationDto
{
HelpSupportLinksEnabled = true,
LanguageSelectionEnabled = true
};

dto.Logo = new LogoSettingsDto
{
LogoEnabled = true
};

dto.Favicon = new FaviconSettingsDto();
dto.Colors = new ColorsSettingsDto
{
AccentColor = ColorsSettingsDto.GetDefaultAccentColor()
};

return dto;
}

public static Dictionary<Guid, BuiltinWebInterfaceConfigurationCreatorBase> GetBuiltinConfigurationCreators()
{
// Each call builds a new dictionary with new creator instances, so callers don't share creator
// objects.
return new Dictionary<Guid, BuiltinWebInterfaceConfigurationCreatorBase>
{
{ WellKnownBuiltinConfigObjects.WebUICommonSignInPage, new CommonSignInConfigurationCreator() },
{ WellKnownBuiltinConfigObjects.WebUITypeGuidAdmin, new AdminWebInterfaceConfigurationCreator() },
{ WellKnownBuiltinConfigObjects.WebUITypeGuidHelpDesk, new HelpDeskWebInterfaceConfigurationCreator() },
{ WellKnownBuiltinConfigObjects.WebUITypeGuidSelfService, new SelfServiceWebInterfaceConfigurationCreator() }
};
}
/// <summary>
/// Creates the default advanced parameters.
/// </summary>
protected static AdvancedParameterDto[] CreateAdvancedParameters()
{
var advancedParameters = new Management.WebInterface.TopLevelElements.AdvancedParameters();
return advancedParameters.ToDto();
}

/// <summary>
/// Defaults to true; a subclass overrides this to turn off the support link in its configuration.
/// </summary>
protected virtual bool IsSupportLinkEnabled()
{
return true;
}
}
}
