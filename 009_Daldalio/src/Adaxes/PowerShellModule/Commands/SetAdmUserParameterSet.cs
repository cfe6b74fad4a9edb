using System;
using System.Collections;
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Provider;

namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Parameter set for "Set-AdmUser". Each property is stored in the base class's property store, so
/// only parameters the caller actually passes are recorded. A parameter that is not passed is never
/// written there and cannot be confused with an explicit null or false.
/// </summary>
public class SetAdmUserParameterSet : PropertyParameterSet
{
    /// <summary>
    /// ChangePasswordAtLogon is kept in this field instead of the property store. It is therefore
    /// not sent as an ordinary property change, and the caller must read it through the property
    /// itself.
    /// </summary>
    private bool? changePasswordAtLogon;

    /// <summary>
    /// Nullable so that an omitted parameter can be told apart from an explicit value. The same
    /// applies to every bool? parameter below.
    /// </summary>
    [Parameter(ParameterSetName = "Identity")]
    public DateTime? AccountExpirationDate
    {
        get => GetPropertyValue<DateTime?>("AccountExpirationDate");
        set => SetPropertyValue("AccountExpirationDate", value);
    }

    [Parameter(ParameterSetName = "Identity")]
    public bool? AccountNotDelegated
    {
        get => GetPropertyValue<bool?>("AccountNotDelegated");
        set => SetPropertyValue("AccountNotDelegated", value);
    }

    [Parameter(ParameterSetName = "Identity")]
    public bool? AllowReversiblePasswordEncryption
    {
        get => GetPropertyValue<bool?>("AllowReversiblePasswordEncryption");
        set => SetPropertyValue("AllowReversiblePasswordEncryption", value);
    }

    [Parameter(ParameterSetName = "Identity")]
    public bool? CannotChangePassword
    {
        get => GetPropertyValue<bool?>("CannotChangePassword");
        set => SetPropertyValue("CannotChangePassword", value);
    }

    /// <summary>
    /// Gets or sets the Certificates for this AdmUser.
    /// </summary>
    [Parameter(ParameterSetName = "Identity")]
    public Hashtable Certificates
    {
        // A Hashtable, so the caller can supply keyed value changes for a multi-valued property
        // instead of a single value.
        get => GetPropertyValue<Hashtable>("Certificates");
        set => SetPropertyValue("Certificates", value);
    }

    [Parameter(ParameterSetName = "Identity")]
    public bool? ChangePasswordAtLogon
    {
        // Reads the field, not the property store. GetPropertyValue never sees this value.
        get => changePasswordAtLogon;
        set => changePasswordAtLogon = value;
    }

    // Public property to map the PowerShell cmdlet parameter -City to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string City
    {
        get => GetPropertyValue<string>("City");
        set => SetPropertyValue("City", value);
    }

    // Public property to map the PowerShell cmdlet parameter -Company to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string Company
    {
        get => GetPropertyValue<string>("Company");
        set => SetPropertyValue("Company", value);
    }

    // Public property to map the PowerShell cmdlet parameter -Country to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string Country
    {
        get => GetPropertyValue<string>("Country");
        set => SetPropertyValue("Country", value);
    }

    // Public property to map the PowerShell cmdlet parameter -Department to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string Department
    {
        get => GetPropertyValue<string>("Department");
        set => SetPropertyValue("Department", value);
    }

    // Public property to map the PowerShell cmdlet parameter -Description to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string Description
    {
        get => GetPropertyValue<string>("Description");
        set => SetPropertyValue("Description", value);
    }

    // Public property to map the PowerShell cmdlet parameter -DisplayName to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string DisplayName
    {
        get => GetPropertyValue<string>("DisplayName");
        set => SetPropertyValue("DisplayName", value);
    }

    // Public property to map the PowerShell cmdlet parameter -Division to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string Division
    {
        get => GetPropertyValue<string>("Division");
        set => SetPropertyValue("Division", value);
    }

    // Public property to map the PowerShell cmdlet parameter -EmailAddress to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string EmailAddress
    {
        get => GetPropertyValue<string>("EmailAddress");
        set => SetPropertyValue("EmailAddress", value);
    }

    // Public property to map the PowerShell cmdlet parameter -EmployeeID to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string EmployeeID
    {
        get => GetPropertyValue<string>("EmployeeID");
        set => SetPropertyValue("EmployeeID", value);
    }
    
    // Public property to map the PowerShell cmdlet parameter -EmployeeNumber to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string EmployeeNumber
    {
        get => GetPropertyValue<string>("EmployeeNumber");
        set => SetPropertyValue("EmployeeNumber", value);
    }

    [Parameter(ParameterSetName = "Identity")]
    public bool? Enabled
    {
        get => GetPropertyValue<bool?>("Enabled");
        set => SetPropertyValue("Enabled", value);
    }

    // Public property to map the PowerShell cmdlet parameter -Fax to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string Fax
    {
        get => GetPropertyValue<string>("Fax");
        set => SetPropertyValue("Fax", value);
    }

    // Public property to map the PowerShell cmdlet parameter -GivenName to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string GivenName
    {
        get => GetPropertyValue<string>("GivenName");
        set => SetPropertyValue("GivenName", value);
    }

    // Public property to map the PowerShell cmdlet parameter -HomeDirectory to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string HomeDirectory
    {
        get => GetPropertyValue<string>("HomeDirectory");
        set => SetPropertyValue("HomeDirectory", value);
    }

    // Public property to map the PowerShell cmdlet parameter -HomeDrive to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string HomeDrive
    {
        get => GetPropertyValue<string>("HomeDrive");
        set => SetPropertyValue("HomeDrive", value);
    }

    // Public property to map the PowerShell cmdlet parameter -HomePage to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string HomePage
    {
        get => GetPropertyValue<string>("HomePage");
        set => SetPropertyValue("HomePage", value);
    }

    // Public property to map the PowerShell cmdlet parameter -HomePhone to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string HomePhone
    {
        get => GetPropertyValue<string>("HomePhone");
        set => SetPropertyValue("HomePhone", value);
    }

    // Public property to map the PowerShell cmdlet parameter -Initials to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string Initials
    {
        get => GetPropertyValue<string>("Initials");
        set => SetPropertyValue("Initials", value);
    }

    // Public property to map the PowerShell cmdlet parameter -LogonWorkstations to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string LogonWorkstations
    {
        get => GetPropertyValue<string>("LogonWorkstations");
        set => SetPropertyValue("LogonWorkstations", value);
    }

    // Public property to map the PowerShell cmdlet parameter -Manager to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public object Manager
    {
        // Typed as object because the caller may pass the manager in more than one form. Resolving
        // it is left to the code that consumes the property store.
        get => GetPropertyValue<object>("Manager");
        set => SetPropertyValue("Manager", value);
    }

    // Public property to map the PowerShell cmdlet parameter -MobilePhone to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string MobilePhone
    {
        get => GetPropertyValue<string>("MobilePhone");
        set => SetPropertyValue("MobilePhone", value);
    }

    // Public property to map the PowerShell cmdlet parameter -Office to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string Office
    {
        get => GetPropertyValue<string>("Office");
        set => SetPropertyValue("Office", value);
    }

    // Public property to map the PowerShell cmdlet parameter -OfficePhone to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string OfficePhone
    {
        get => GetPropertyValue<string>("OfficePhone");
        set => SetPropertyValue("OfficePhone", value);
    }

    // Public property to map the PowerShell cmdlet parameter -Organization to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string Organization
    {
        get => GetPropertyValue<string>("Organization");
        set => SetPropertyValue("Organization", value);
    }

    // Public property to map the PowerShell cmdlet parameter -OtherName to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string OtherName
    {
        get => GetPropertyValue<string>("OtherName");
        set => SetPropertyValue("OtherName", value);
    }

    [Parameter(ParameterSetName = "Identity")]
    public bool? PasswordNeverExpires
    {
        get => GetPropertyValue<bool?>("PasswordNeverExpires");
        set => SetPropertyValue("PasswordNeverExpires", value);
    }

    [Parameter(ParameterSetName = "Identity")]
    public bool? PasswordNotRequired
    {
        get => GetPropertyValue<bool?>("PasswordNotRequired");
        set => SetPropertyValue("PasswordNotRequired", value);
    }

    // Public property to map the PowerShell cmdlet parameter -POBox to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string POBox
    {
        get => GetPropertyValue<string>("POBox");
        set => SetPropertyValue("POBox", value);
    }

    // Public property to map the PowerShell cmdlet parameter -PostalCode to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string PostalCode
    {
        get => GetPropertyValue<string>("PostalCode");
        set => SetPropertyValue("PostalCode", value);
    }

    // Public property to map the PowerShell cmdlet parameter -ProfilePath to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string ProfilePath
    {
        get => GetPropertyValue<string>("ProfilePath");
        set => SetPropertyValue("ProfilePath", value);
    }

    [Parameter(ParameterSetName = "Identity")]
    public bool? ProtectedFromAccidentalDeletion
    {
        get => GetPropertyValue<bool?>("ProtectedFromAccidentalDeletion");
        set => SetPropertyValue("ProtectedFromAccidentalDeletion", value);
    }

    // Public property to map the PowerShell cmdlet parameter -SamAccountName to the
    // corresponding Active Directory attribute
    [Parameter]
    public string SamAccountName
    {
        get => GetPropertyValue<string>("SamAccountName");
        set => SetPropertyValue("SamAccountName", value);
    }

    // Public property to map the PowerShell cmdlet parameter -ScriptPath to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string ScriptPath
    {
        get => GetPropertyValue<string>("ScriptPath");
        set => SetPropertyValue("ScriptPath", value);
    }

    [Parameter(ParameterSetName = "Identity")]
    public Hashtable ServicePrincipalNames
    {
        // A Hashtable, like Certificates, so the caller can supply keyed changes to a multi-valued
        // list.
        get => GetPropertyValue<Hashtable>("ServicePrincipalNames");
        set => SetPropertyValue("ServicePrincipalNames", value);
    }

    [Parameter(ParameterSetName = "Identity")]
    public bool? SmartcardLogonRequired
    {
        get => GetPropertyValue<bool?>("SmartcardLogonRequired");
        set => SetPropertyValue("SmartcardLogonRequired", value);
    }

    // Public property to map the PowerShell cmdlet parameter -State to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string State
    {
        get => GetPropertyValue<string>("State");
        set => SetPropertyValue("State", value);
    }

    // Public property to map the PowerShell cmdlet parameter -StreetAddress to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string StreetAddress
    {
        get => GetPropertyValue<string>("StreetAddress");
        set => SetPropertyValue("StreetAddress", value);
    }

    // Public property to map the PowerShell cmdlet parameter -Surname to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string Surname
    {
        get => GetPropertyValue<string>("Surname");
        set => SetPropertyValue("Surname", value);
    }

    // Public property to map the PowerShell cmdlet parameter -Title to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string Title
    {
        get => GetPropertyValue<string>("Title");
        set => SetPropertyValue("Title", value);
    }

    [Parameter(ParameterSetName = "Identity")]
    public bool? TrustedForDelegation
    {
        get => GetPropertyValue<bool?>("TrustedForDelegation");
        set => SetPropertyValue("TrustedForDelegation", value);
    }

    // Public property to map the PowerShell cmdlet parameter -UserPrincipalName to the
    // corresponding Active Directory attribute
    [Parameter(ParameterSetName = "Identity")]
    public string UserPrincipalName
    {
        get => GetPropertyValue<string>("UserPrincipalName");
        set => SetPropertyValue("UserPrincipalName", value);
    }
}
