/*
 * Builds the default per-object-type mouseover popup settings and fills gaps in partial lists from
 * them. CreateDefaultMouseoverPopupSettings wraps the nine default entries in an enabled
 * MouseoverPopupSettings. InitMissingMouseoverPopupSettingsForObjectType merges those same
 * defaults into a caller's list, adding only the object types it lacks. Each call constructs new
 * default entries.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Helper for <see cref="WebUITypeConfigurationParameters"/> and <see cref="WebUITypeConfigurationSnapshot"/>.
    /// </summary>
    public static class WebUITypeConfigurationSettingsHelper
    {
        /// <summary>
        /// Creates the mouseover popup settings.
        /// </summary>
        /// <returns>
        /// <see cref="MouseoverPopupSettings"/>.
        /// </returns>
        public static MouseoverPopupSettings CreateDefaultMouseoverPopupSettings()
        {
            MouseoverPopupSettingsForObjectType[] mouseoverPopupSettingsForObjectType = CreateDefaultMouseoverPopupSettingsForObjectType();

            // The first argument turns the popup on as a whole; the per-type entries come from the
            // default array.
            return new MouseoverPopupSettings(true, mouseoverPopupSettingsForObjectType);
        }

        /// <summary>
        /// Creates the default MouseoverPopupSettingsForObjectType array.
        /// </summary>
        /// <returns>
        /// <see cref="MouseoverPopupSettingsForObjectType"/> array.
        /// </returns>
        public static MouseoverPopupSettingsForObjectType[] CreateDefaultMouseoverPopupSettingsForObjectType()
        {
            // Nine entries, all enabled; group, business unit and container get empty property
            // lists.
            List<MouseoverPopupSettingsForObjectType> settings = new List<MouseoverPopupSettingsForObjectType>();
            settings.Add(new MouseoverPopupSettingsForObjectType(true, "user", new string[] { "mail", "telephoneNumber", "title", "department", "manager" }));
            settings.Add(new MouseoverPopupSettingsForObjectType(true, "contact", new string[] { "mail", "telephoneNumber", "title", "department", "manager" }));
            settings.Add(new MouseoverPopupSettingsForObjectType(true, "computer", new string[] { "operatingSystem", "location", "managedBy", "dnsHostName" }));
            settings.Add(new MouseoverPopupSettingsForObjectType(true, "group", Array.Empty<string>()));
            settings.Add(new MouseoverPopupSettingsForObjectType(true, "adm-BusinessUnit", Array.Empty<string>()));
            settings.Add(new MouseoverPopupSettingsForObjectType(true, "container", Array.Empty<string>()));
            settings.Add(new MouseoverPopupSettingsForObjectType(true, "adm-LinkedMailbox", new string[] { "mail", "msExchMasterAccountSid", "homeMDB" }));
            settings.Add(new MouseoverPopupSettingsForObjectType(true, "adm-RoomMailbox", new string[] { "physicalDeliveryOfficeName", "msExchResourceCapacity", "mail", "telephoneNumber", "publicDelegates" }));
            settings.Add(new MouseoverPopupSettingsForObjectType(true, "adm-EquipmentMailbox", new string[] { "physicalDeliveryOfficeName", "msExchResourceCapacity", "publicDelegates" }));
            return settings.ToArray();
        }

        /// <summary>
        /// Creates the missing mouseover popup settings.
        /// </summary>
        /// <param name="settings">List of <see cref="MouseoverPopupSettingsForObjectType"/>.</param>
        /// <returns>
        /// <see cref="MouseoverPopupSettingsForObjectType"/> array.
        /// </returns>
        public static MouseoverPopupSettingsForObjectType[] InitMissingMouseoverPopupSettingsForObjectType(List<MouseoverPopupSettingsForObjectType> settings)
        {
            // A null list is rejected up front rather than treated as empty.
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }
            // Fresh defaults are built here, so the entries appended below are new objects.
            MouseoverPopupSettingsForObjectType[] defaultSettings = CreateDefaultMouseoverPopupSettingsForObjectType();

            for (int i = 0; i < defaultSettings.Length; i++)
            {
                MouseoverPopupSettingsForObjectType defaultSetting = defaultSettings[i];
                // Object types are compared without regard to case. An existing "User" entry
                // therefore keeps its own properties and blocks the default "user". Duplicates
                // already in the list are left untouched.
                if (settings.Find(setting => string.Equals(setting.ObjectType, defaultSetting.ObjectType, StringComparison.OrdinalIgnoreCase)) == null)
                {
                    // This appends to the caller's own list, so the caller sees the merge too.
                    // Existing entries keep their order and missing ones follow in default order:
                    // a list holding only "computer" ends with nine entries, "computer" first.
                    settings.Add(defaultSetting);
                }
            }

            // The result is an array copy, so later changes to the list do not affect it.
            return settings.ToArray();
        }
    }
}
