/*
 * Lets the display data formatters refer to directory properties by their property-page captions.
 * Each caption-named constant holds the LDAP name that AttributeNames declares, so code written in
 * page terms still matches the names carried in modifications. Like every const, each value is
 * copied into the code that uses it at compile time. The class holds no state and has no methods.
 */
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData
{
    /// <summary>
    /// LDAP names of the directory properties whose modifications the display data formatters
    /// order and describe, under the names the property pages give them (Email for mail, City for
    /// l, Password for unicodePwd, ...). Each name is the one <see cref="AttributeNames"/> declares.
    /// </summary>
    internal static class ADProperties
    {
        /// <summary>
        /// The caption name differs from the source member here: AdditionalInfo maps to Info.
        /// </summary>
        public const string AdditionalInfo = AttributeNames.Info;
        public const string Assistant = AttributeNames.Assistant;
        public const string CN = AttributeNames.CN;
        public const string City = AttributeNames.L;
        public const string Co = AttributeNames.Co;
        public const string Company = AttributeNames.Company;
        /// <summary>
        /// Country, Co and CountryCode are three separate constants with three separate sources: C,
        /// Co and CountryCode.
        /// </summary>
        public const string Country = AttributeNames.C;
        public const string CountryCode = AttributeNames.CountryCode;
        public const string DC = AttributeNames.DC;
        public const string Department = AttributeNames.Department;
        public const string Description = AttributeNames.Description;
        public const string DisplayName = AttributeNames.DisplayName;
        public const string Division = AttributeNames.Division;
        public const string Email = AttributeNames.Mail;
        public const string EmployeeId = AttributeNames.EmployeeId;
        public const string EmployeeType = AttributeNames.EmployeeType;
        /// <summary>
        /// The caption name ExpirationDate maps to AccountExpires, the same member that
        /// DirectoryAttributes keeps as AccountExpires.
        /// </summary>
        public const string ExpirationDate = AttributeNames.AccountExpires;
        public const string Fax = AttributeNames.FacsimileTelephoneNumber;
        /// <summary>
        /// An Alt suffix in this class stands for an Other-prefixed member of AttributeNames.
        /// FaxAlt maps to OtherFacsimileTelephoneNumber, and HomePhoneAlt, MobileAlt and PagerAlt
        /// follow the same pattern.
        /// </summary>
        public const string FaxAlt = AttributeNames.OtherFacsimileTelephoneNumber;
        public const string GivenName = AttributeNames.GivenName;
        public const string GroupType = AttributeNames.GroupType;
        public const string HomeAddress = AttributeNames.HomePostalAddress;
        /// <summary>
        /// Both home folder constants rename their source members: the drive letter maps to
        /// HomeDrive and the path maps to HomeDirectory.
        /// </summary>
        public const string HomeFolderDriveLetter = AttributeNames.HomeDrive;
        public const string HomeFolderPath = AttributeNames.HomeDirectory;
        public const string HomePhone = AttributeNames.HomePhone;
        public const string HomePhoneAlt = AttributeNames.OtherHomePhone;
        public const string Initials = AttributeNames.Initials;
        public const string Location = AttributeNames.Location;
        public const string LockoutTime = AttributeNames.LockoutTime;
        public const string LogonHours = AttributeNames.LogonHours;
        /// <summary>
        /// The caption name LogonScript maps to ScriptPath.
        /// </summary>
        public const string LogonScript = AttributeNames.ScriptPath;
        public const string ManagedBy = AttributeNames.ManagedBy;
        public const string Manager = AttributeNames.Manager;
        public const string Member = AttributeNames.Member;
        public const string MiddleName = AttributeNames.MiddleName;
        public const string Mobile = AttributeNames.Mobile;
        public const string MobileAlt = AttributeNames.OtherMobile;
        public const string Name = AttributeNames.Name;
        public const string OU = AttributeNames.OU;
        /// <summary>
        /// OtherHomePage maps to Url, not to an Other-prefixed member. WebPage, further down, maps
        /// to WwwHomePage.
        /// </summary>
        public const string OtherHomePage = AttributeNames.Url;
        /// <summary>
        /// OtherIpPhone and OtherTelephone keep the Other prefix, while the other Other-prefixed
        /// members take an Alt suffix here. A search for these mappings needs to try both forms.
        /// </summary>
        public const string OtherIpPhone = AttributeNames.OtherIPPhone;
        public const string OtherTelephone = AttributeNames.OtherTelephone;
        public const string Pager = AttributeNames.Pager;
        public const string PagerAlt = AttributeNames.OtherPager;
        /// <summary>
        /// The caption name Password maps to UnicodePwd.
        /// </summary>
        public const string Password = AttributeNames.UnicodePwd;
        public const string PersonalTitle = AttributeNames.PersonalTitle;
        public const string PhysicalDeliveryOfficeName = AttributeNames.PhysicalDeliveryOfficeName;
        public const string PostOfficeBox = AttributeNames.PostOfficeBox;
        public const string PostalCode = AttributeNames.PostalCode;
        public const string ProfilePath = AttributeNames.ProfilePath;
        public const string PwdLastSet = AttributeNames.PwdLastSet;
        public const string SAMAccountName = AttributeNames.SamAccountName;
        public const string Secretary = AttributeNames.Secretary;
        public const string SeeAlso = AttributeNames.SeeAlso;
        /// <summary>
        /// StateOrProvince maps to St, so a search under either name finds only one side of the
        /// mapping.
        /// </summary>
        public const string StateOrProvince = AttributeNames.St;
        public const string StreetAddress = AttributeNames.StreetAddress;
        /// <summary>
        /// The caption name Suffix maps to GenerationQualifier, and Surname below maps to SN.
        /// </summary>
        public const string Suffix = AttributeNames.GenerationQualifier;
        public const string Surname = AttributeNames.SN;
        public const string TelephoneNumber = AttributeNames.TelephoneNumber;
        public const string Title = AttributeNames.Title;
        public const string UserAccountControl = AttributeNames.UserAccountControl;
        public const string UserPrincipalName = AttributeNames.UserPrincipalName;
        public const string UserWorkstations = AttributeNames.UserWorkstations;
        public const string WebPage = AttributeNames.WwwHomePage;
    }
}
