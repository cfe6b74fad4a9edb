/*
 * Stores five on/off flags for managed folder, sharing, role assignment, retention and address
 * book policies as XML attributes, and converts them to and from ExchangePoliciesSettingsDto. Each
 * flag is a plain bool with no validation and no dependency on the others, so this class accepts
 * any combination as it is.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange;

public class ExchangePoliciesSettings
{
    /// <summary>
    /// Fields default to false, so a missing attribute in the stored XML leaves the matching policy
    /// flag off.
    /// </summary>
    private bool managedFolderPolicyEnabled;
    private bool sharingPolicyEnabled;
    private bool roleAssignmentPolicyEnabled;
    private bool retentionPolicyEnabled;
    private bool addressBookPolicyEnabled;

    [XmlAttribute("managedFolderPolicyEnabled")]
    public bool ManagedFolderPolicyEnabled
    {
        get => managedFolderPolicyEnabled;
        set => managedFolderPolicyEnabled = value;
    }

    [XmlAttribute("sharingPolicyEnabled")]
    public bool SharingPolicyEnabled
    {
        get => sharingPolicyEnabled;
        set => sharingPolicyEnabled = value;
    }

    [XmlAttribute("roleAssignmentPolicyEnabled")]
    public bool RoleAssignmentPolicyEnabled
    {
        get => roleAssignmentPolicyEnabled;
        set => roleAssignmentPolicyEnabled = value;
    }

    [XmlAttribute("retentionPolicyEnabled")]
    public bool RetentionPolicyEnabled
    {
        get => retentionPolicyEnabled;
        set => retentionPolicyEnabled = value;
    }

    [XmlAttribute("addressBookPolicyEnabled")]
    public bool AddressBookPolicyEnabled
    {
        get => addressBookPolicyEnabled;
        set => addressBookPolicyEnabled = value;
    }

    /// <summary>
    /// The initializer order is alphabetical rather than declaration order. Because each assignment
    /// copies one independent bool, the order has no effect on the result.
    /// </summary>
    public ExchangePoliciesSettingsDto ToDto()
    {
        return new ExchangePoliciesSettingsDto
        {
            AddressBookPolicyEnabled = AddressBookPolicyEnabled,
            ManagedFolderPolicyEnabled = ManagedFolderPolicyEnabled,
            RetentionPolicyEnabled = RetentionPolicyEnabled,
            RoleAssignmentPolicyEnabled = RoleAssignmentPolicyEnabled,
            SharingPolicyEnabled = SharingPolicyEnabled
        };
    }

    /// <summary>
    /// Overwrites all five flags with no partial update. A null dto throws NullReferenceException
    /// on the first read.
    /// </summary>
    public void FromDto(ExchangePoliciesSettingsDto dto)
    {
        ManagedFolderPolicyEnabled = dto.ManagedFolderPolicyEnabled;
        SharingPolicyEnabled = dto.SharingPolicyEnabled;
        RoleAssignmentPolicyEnabled = dto.RoleAssignmentPolicyEnabled;
        RetentionPolicyEnabled = dto.RetentionPolicyEnabled;
        AddressBookPolicyEnabled = dto.AddressBookPolicyEnabled;
    }
}
