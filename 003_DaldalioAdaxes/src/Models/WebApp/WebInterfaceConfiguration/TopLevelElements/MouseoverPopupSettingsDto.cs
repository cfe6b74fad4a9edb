/*
 * Supplies the default mouseover popup configuration: the popup is switched on, and nine object
 * types each get an enabled entry listing the attributes for that type. Each call builds new
 * setting objects, so changing one result leaves later calls unaffected.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Mouseover popup settings.</summary>
public class MouseoverPopupSettingsDto
{
    /// <summary>Gets or sets a value indicating whether the mouseover popup is displayed for AD object links.</summary>
    public bool Enabled { get; set; }

    /// <summary>Gets or sets settings by object type.</summary>
    public MouseoverPopupObjectTypeSettingsDto[] Settings { get; set; }

    /// <summary>Creates a new instance of the <see cref="MouseoverPopupSettingsDto"/> class with default values.</summary>
    /// <returns>Object with default values.</returns>
    public static MouseoverPopupSettingsDto CreateDefault()
    {
        // Entries whose Properties list is empty, here group, business unit and container, are
        // still enabled, and the empty list is kept rather than null.
        return new MouseoverPopupSettingsDto
        {
            Enabled = true,
            Settings =
            [
                new MouseoverPopupObjectTypeSettingsDto
                {
                    // Every entry sets Enabled explicitly, and the top-level Enabled is true as
                    // well, so with these defaults each listed type is switched on at both levels.
                    // User and contact share the same five attributes in the same order.
                    Enabled = true,
                    ObjectType = "user",
                    Properties = ["mail", "telephoneNumber", "title", "department", "manager"]
                },
                new MouseoverPopupObjectTypeSettingsDto
                {
                    Enabled = true,
                    ObjectType = "contact",
                    Properties = ["mail", "telephoneNumber", "title", "department", "manager"]
                },
                new MouseoverPopupObjectTypeSettingsDto
                {
                    Enabled = true,
                    ObjectType = "computer",
                    Properties = ["operatingSystem", "location", "managedBy", "adm-ManagedByList", "dnsHostName"]
                },
                new MouseoverPopupObjectTypeSettingsDto
                {
                    Enabled = true,
                    ObjectType = "group",
                    Properties = []
                },
                new MouseoverPopupObjectTypeSettingsDto
                {
                    Enabled = true,
                    ObjectType = "adm-BusinessUnit",
                    Properties = []
                },
                new MouseoverPopupObjectTypeSettingsDto
                {
                    Enabled = true,
                    ObjectType = "container",
                    Properties = []
                },
                new MouseoverPopupObjectTypeSettingsDto
                {
                    Enabled = true,
                    ObjectType = "adm-LinkedMailbox",
                    Properties = ["mail", "msExchMasterAccountSid", "homeMDB"]
                },
                new MouseoverPopupObjectTypeSettingsDto
                {
                    Enabled = true,
                    ObjectType = "adm-RoomMailbox",
                    Properties = ["physicalDeliveryOfficeName", "msExchResourceCapacity", "mail", "telephoneNumber", "publicDelegates"]
                },
                new MouseoverPopupObjectTypeSettingsDto
                {
                    Enabled = true,
                    ObjectType = "adm-EquipmentMailbox",
                    Properties = ["physicalDeliveryOfficeName", "msExchResourceCapacity", "publicDelegates"]
                }
            ]
        };
    }
}
