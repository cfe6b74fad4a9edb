/*
 * Builds the default mouseover popup settings and fills gaps in an existing list.
 * CreateDefaultMouseoverPopupSettingsForObjectType creates nine enabled object-type entries on
 * each call, and CreateDefaultMouseoverPopupSettings wraps them with the global flag on.
 * InitMissingMouseoverPopupSettingsForObjectType compares the caller's list against those defaults
 * by object type, ignoring case, appends the ones that are missing and returns the list as an
 * array.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public class WebUITypeConfigurationSettingsHelper
    {
        #region Public static methods

        /// <summary>
        /// The global flag is on by default.
        /// </summary>
        public static MouseoverPopupSettings CreateDefaultMouseoverPopupSettings()
        {
            return new MouseoverPopupSettings(
                true,
                CreateDefaultMouseoverPopupSettingsForObjectType());
        }

        /// <summary>
        /// Every call builds new objects and arrays, so changes to one result never reach another.
        /// The group, business unit and container entries get empty attribute arrays, which give
        /// empty collections rather than null.
        /// </summary>
        public static MouseoverPopupSettingsForObjectType[] CreateDefaultMouseoverPopupSettingsForObjectType()
        {
            var defaultSettings = new List<MouseoverPopupSettingsForObjectType>();
            // User
            defaultSettings.Add(
                new MouseoverPopupSettingsForObjectType(
                    true,
                    "user",
                    new string[] { "mail", "telephoneNumber", "title", "department", "manager"}));
            // Contact
            defaultSettings.Add(
                new MouseoverPopupSettingsForObjectType(
                    true,
                    "contact",
                    new string[] { "mail", "telephoneNumber", "title", "department", "manager" }));
            // Computer
            defaultSettings.Add(
                new MouseoverPopupSettingsForObjectType(
                    true,
                    "computer",
                    new string[] { "operatingSystem", "location", "managedBy", "dnsHostName" }));
            // Group
            defaultSettings.Add(
                new MouseoverPopupSettingsForObjectType(
                    true,
                    "group",
                    new string[] { }));
            // Business Unit
            defaultSettings.Add(
                new MouseoverPopupSettingsForObjectType(
                    true,
                    "adm-BusinessUnit",
                    new string[] { }));
            // Container
            defaultSettings.Add(
                new MouseoverPopupSettingsForObjectType(
                    true,
                    "container",
                    new string[] { }));
            // Mail User
            defaultSettings.Add(
                new MouseoverPopupSettingsForObjectType(
                    true,
                    "adm-LinkedMailbox",
                    new string[] { "mail", "msExchMasterAccountSid", "homeMDB" }));
            // Room Mailbox
            defaultSettings.Add(
                new MouseoverPopupSettingsForObjectType(
                    true,
                    "adm-RoomMailbox",
                    new string[] { "physicalDeliveryOfficeName", "msExchResourceCapacity", "mail", "telephoneNumber", "publicDelegates" }));
            // Equipment Mailbox
            defaultSettings.Add(
                new MouseoverPopupSettingsForObjectType(
                    true,
                    "adm-EquipmentMailbox",
                    new string[] { "physicalDeliveryOfficeName", "msExchResourceCapacity", "publicDelegates" }));

            return defaultSettings.ToArray();
        }

        /// <summary>
        /// Mutates the given list in place, keeping existing entries and their order and appending
        /// missing defaults in default order. A null list throws NullReferenceException at Find.
        /// For example, a list holding "User" and "printer" matches "user" without regard to case,
        /// so the other eight defaults are appended and ten entries are returned.
        /// </summary>
        public static MouseoverPopupSettingsForObjectType[] InitMissingMouseoverPopupSettingsForObjectType(List<MouseoverPopupSettingsForObjectType> settings)
        {
            MouseoverPopupSettingsForObjectType[] defaults = 
                WebUITypeConfigurationSettingsHelper.CreateDefaultMouseoverPopupSettingsForObjectType();

            for (int i = 0; i < defaults.Length; i++)
            {
                MouseoverPopupSettingsForObjectType defaultSetting = defaults[i];

                MouseoverPopupSettingsForObjectType setting = 
                    settings.Find(
                        delegate(MouseoverPopupSettingsForObjectType setting1) 
                        { 
                            // The static string.Equals returns false when only one side is null.
                            // Default types are never null, so an entry with a null ObjectType
                            // never counts as present.
                            return string.Equals(setting1.ObjectType, defaultSetting.ObjectType, StringComparison.OrdinalIgnoreCase); 
                        });

                // Only absence triggers an add; duplicate entries already in the list are left as
                // they are.
                if (setting == null)
                {
                    settings.Add(defaultSetting);
                }
            }

            // ToArray copies, so the returned array is separate from the list, although the list
            // has already been extended.
            return settings.ToArray();
        }

        #endregion
    }
}
