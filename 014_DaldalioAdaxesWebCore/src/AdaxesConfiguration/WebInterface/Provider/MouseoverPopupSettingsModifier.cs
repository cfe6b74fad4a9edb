/*
 * Rewrites a Web interface configuration's mouseover popup settings so that container-like object
 * types carry no property list. Each popup setting is sorted by object type. User, contact,
 * computer and the mailbox types pass through unchanged. Group, business unit and container types
 * are rebuilt with Properties set to null. Any other type is looked up in the browsing filter's
 * object types and reset only if that entry is marked as a container.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;

/// <summary>
/// Updates popup settings.
/// </summary>
public class MouseoverPopupSettingsModifier : WebUIConfigurationModifier
{
    /// <summary>
    /// Returned by Id as this modifier's identifier.
    /// </summary>
    const string Identifier = "MouseoverPopupSettingsModifier";

    /// <inheritdoc/>
    public override string Id => Identifier;

    /// <inheritdoc/>
    public override void ModifyConfiguration(WebInterfaceConfigurationBase configuration)
    {
        // Null is rejected here because the pattern match below would otherwise just return on
        // null.
        if (configuration == null)
            throw new ArgumentNullException(nameof(configuration));

        // Only the WebInterfaceConfiguration subtype exposes a browsing filter and popups, so
        // other configuration types are left unchanged.
        if (configuration is not WebInterfaceConfiguration webInterfaceSettings)
            return;

        // Copies the browsing filter's object types into a separate array, which Array.Find
        // searches for each remaining popup setting.
        var objectTypes = new Models.WebApp.WebInterfaceConfiguration.Browsing.BrowsingObjectTypeSettingsDto[webInterfaceSettings.BrowsingFilter.ObjectTypes.Length];
        webInterfaceSettings.BrowsingFilter.ObjectTypes.CopyTo(objectTypes, 0);

        var updatedPopups = new List<MouseoverPopupObjectTypeSettingsDto>();
        foreach (var popupSetting in webInterfaceSettings.MouseoverPopups.Settings)
        {
            // Matching is case-insensitive, so "User" and "user" fall in the same branch, and
            // these types keep their original setting object.
            if (string.Equals(popupSetting.ObjectType, "user", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(popupSetting.ObjectType, "contact", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(popupSetting.ObjectType, "computer", StringComparison.OrdinalIgnoreCase) || 
                string.Equals(popupSetting.ObjectType, "adm-LinkedMailbox", StringComparison.OrdinalIgnoreCase) || 
                string.Equals(popupSetting.ObjectType, "adm-RoomMailbox", StringComparison.OrdinalIgnoreCase) || 
                string.Equals(popupSetting.ObjectType, "adm-EquipmentMailbox", StringComparison.OrdinalIgnoreCase))
            {
                updatedPopups.Add(popupSetting);
            }
            else if (string.Equals(popupSetting.ObjectType, "group", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(popupSetting.ObjectType, "adm-BusinessUnit", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(popupSetting.ObjectType, "container", StringComparison.OrdinalIgnoreCase))
            {
                // behavior of all containers are the same - property list is reset
                updatedPopups.Add(new MouseoverPopupObjectTypeSettingsDto
                {
                    Enabled = popupSetting.Enabled,
                    ObjectType = popupSetting.ObjectType,
                    Properties = null
                });
            }
            else
            {
                // in another case - check whether object types can be display in browsing window
                var browseObjectSettings = Array.Find(objectTypes, browseSetting => string.Equals(browseSetting.ObjectType, popupSetting.ObjectType, StringComparison.OrdinalIgnoreCase));

                // if it is a container - reset the property list
                if (browseObjectSettings != null)
                {
                    // For example, a popup for a type whose browsing entry has IsContainer true
                    // gets a copy with Properties null, while a non-container entry keeps the
                    // original setting.
                    if (browseObjectSettings.IsContainer)
                    {
                        updatedPopups.Add(new MouseoverPopupObjectTypeSettingsDto
                        {
                            Enabled = popupSetting.Enabled,
                            ObjectType = popupSetting.ObjectType,
                            Properties = null
                        });
                    }
                    else
                    {
                        updatedPopups.Add(popupSetting);
                    }
                }
                else
                {
                    // Object types not found in the browsing filter are kept as they are.
                    updatedPopups.Add(popupSetting);
                }
            }
        }

        // Replaces the popup settings with a new object that keeps the previous Enabled flag and
        // the original order of the settings.
        webInterfaceSettings.MouseoverPopups = new MouseoverPopupSettingsDto
        {
            Enabled = webInterfaceSettings.MouseoverPopups.Enabled,
            Settings = updatedPopups.ToArray()
        };
    }
}
