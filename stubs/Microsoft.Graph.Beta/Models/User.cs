// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.user; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class User : global::Microsoft.Graph.Beta.Models.DirectoryObject, IParsable
    {
        public string AboutMe
        {
            get { return BackingStore.Get<string>("aboutMe"); }
            set { BackingStore.Set("aboutMe", value); }
        }

        public bool? AccountEnabled
        {
            get { return BackingStore.Get<bool?>("accountEnabled"); }
            set { BackingStore.Set("accountEnabled", value); }
        }

        public string AgeGroup
        {
            get { return BackingStore.Get<string>("ageGroup"); }
            set { BackingStore.Set("ageGroup", value); }
        }

        public List<global::Microsoft.Graph.Beta.Models.AssignedLicense> AssignedLicenses
        {
            get { return BackingStore.Get<List<global::Microsoft.Graph.Beta.Models.AssignedLicense>>("assignedLicenses"); }
            set { BackingStore.Set("assignedLicenses", value); }
        }

        public DateTimeOffset? Birthday
        {
            get { return BackingStore.Get<DateTimeOffset?>("birthday"); }
            set { BackingStore.Set("birthday", value); }
        }

        public List<string> BusinessPhones
        {
            get { return BackingStore.Get<List<string>>("businessPhones"); }
            set { BackingStore.Set("businessPhones", value); }
        }

        public string City
        {
            get { return BackingStore.Get<string>("city"); }
            set { BackingStore.Set("city", value); }
        }

        public string CompanyName
        {
            get { return BackingStore.Get<string>("companyName"); }
            set { BackingStore.Set("companyName", value); }
        }

        public string ConsentProvidedForMinor
        {
            get { return BackingStore.Get<string>("consentProvidedForMinor"); }
            set { BackingStore.Set("consentProvidedForMinor", value); }
        }

        public string Country
        {
            get { return BackingStore.Get<string>("country"); }
            set { BackingStore.Set("country", value); }
        }

        public DateTimeOffset? CreatedDateTime
        {
            get { return BackingStore.Get<DateTimeOffset?>("createdDateTime"); }
            set { BackingStore.Set("createdDateTime", value); }
        }

        public string CreationType
        {
            get { return BackingStore.Get<string>("creationType"); }
            set { BackingStore.Set("creationType", value); }
        }

        public string Department
        {
            get { return BackingStore.Get<string>("department"); }
            set { BackingStore.Set("department", value); }
        }

        public string DisplayName
        {
            get { return BackingStore.Get<string>("displayName"); }
            set { BackingStore.Set("displayName", value); }
        }

        public DateTimeOffset? EmployeeHireDate
        {
            get { return BackingStore.Get<DateTimeOffset?>("employeeHireDate"); }
            set { BackingStore.Set("employeeHireDate", value); }
        }

        public string EmployeeId
        {
            get { return BackingStore.Get<string>("employeeId"); }
            set { BackingStore.Set("employeeId", value); }
        }

        public DateTimeOffset? EmployeeLeaveDateTime
        {
            get { return BackingStore.Get<DateTimeOffset?>("employeeLeaveDateTime"); }
            set { BackingStore.Set("employeeLeaveDateTime", value); }
        }

        public global::Microsoft.Graph.Beta.Models.EmployeeOrgData EmployeeOrgData
        {
            get { return BackingStore.Get<global::Microsoft.Graph.Beta.Models.EmployeeOrgData>("employeeOrgData"); }
            set { BackingStore.Set("employeeOrgData", value); }
        }

        public string EmployeeType
        {
            get { return BackingStore.Get<string>("employeeType"); }
            set { BackingStore.Set("employeeType", value); }
        }

        public string FaxNumber
        {
            get { return BackingStore.Get<string>("faxNumber"); }
            set { BackingStore.Set("faxNumber", value); }
        }

        public string GivenName
        {
            get { return BackingStore.Get<string>("givenName"); }
            set { BackingStore.Set("givenName", value); }
        }

        public List<string> Interests
        {
            get { return BackingStore.Get<List<string>>("interests"); }
            set { BackingStore.Set("interests", value); }
        }

        public string JobTitle
        {
            get { return BackingStore.Get<string>("jobTitle"); }
            set { BackingStore.Set("jobTitle", value); }
        }

        public DateTimeOffset? LastPasswordChangeDateTime
        {
            get { return BackingStore.Get<DateTimeOffset?>("lastPasswordChangeDateTime"); }
            set { BackingStore.Set("lastPasswordChangeDateTime", value); }
        }

        public string Mail
        {
            get { return BackingStore.Get<string>("mail"); }
            set { BackingStore.Set("mail", value); }
        }

        public string MailNickname
        {
            get { return BackingStore.Get<string>("mailNickname"); }
            set { BackingStore.Set("mailNickname", value); }
        }

        public global::Microsoft.Graph.Beta.Models.DirectoryObject Manager
        {
            get { return BackingStore.Get<global::Microsoft.Graph.Beta.Models.DirectoryObject>("manager"); }
            set { BackingStore.Set("manager", value); }
        }

        public string MobilePhone
        {
            get { return BackingStore.Get<string>("mobilePhone"); }
            set { BackingStore.Set("mobilePhone", value); }
        }

        public string MySite
        {
            get { return BackingStore.Get<string>("mySite"); }
            set { BackingStore.Set("mySite", value); }
        }

        public string OfficeLocation
        {
            get { return BackingStore.Get<string>("officeLocation"); }
            set { BackingStore.Set("officeLocation", value); }
        }

        public string OnPremisesDomainName
        {
            get { return BackingStore.Get<string>("onPremisesDomainName"); }
            set { BackingStore.Set("onPremisesDomainName", value); }
        }

        public string OnPremisesImmutableId
        {
            get { return BackingStore.Get<string>("onPremisesImmutableId"); }
            set { BackingStore.Set("onPremisesImmutableId", value); }
        }

        public DateTimeOffset? OnPremisesLastSyncDateTime
        {
            get { return BackingStore.Get<DateTimeOffset?>("onPremisesLastSyncDateTime"); }
            set { BackingStore.Set("onPremisesLastSyncDateTime", value); }
        }

        public string OnPremisesSecurityIdentifier
        {
            get { return BackingStore.Get<string>("onPremisesSecurityIdentifier"); }
            set { BackingStore.Set("onPremisesSecurityIdentifier", value); }
        }

        public bool? OnPremisesSyncEnabled
        {
            get { return BackingStore.Get<bool?>("onPremisesSyncEnabled"); }
            set { BackingStore.Set("onPremisesSyncEnabled", value); }
        }

        public List<string> OtherMails
        {
            get { return BackingStore.Get<List<string>>("otherMails"); }
            set { BackingStore.Set("otherMails", value); }
        }

        public string PasswordPolicies
        {
            get { return BackingStore.Get<string>("passwordPolicies"); }
            set { BackingStore.Set("passwordPolicies", value); }
        }

        public global::Microsoft.Graph.Beta.Models.PasswordProfile PasswordProfile
        {
            get { return BackingStore.Get<global::Microsoft.Graph.Beta.Models.PasswordProfile>("passwordProfile"); }
            set { BackingStore.Set("passwordProfile", value); }
        }

        public List<string> PastProjects
        {
            get { return BackingStore.Get<List<string>>("pastProjects"); }
            set { BackingStore.Set("pastProjects", value); }
        }

        public string PostalCode
        {
            get { return BackingStore.Get<string>("postalCode"); }
            set { BackingStore.Set("postalCode", value); }
        }

        public string PreferredLanguage
        {
            get { return BackingStore.Get<string>("preferredLanguage"); }
            set { BackingStore.Set("preferredLanguage", value); }
        }

        public List<string> ProxyAddresses
        {
            get { return BackingStore.Get<List<string>>("proxyAddresses"); }
            set { BackingStore.Set("proxyAddresses", value); }
        }

        public List<string> Responsibilities
        {
            get { return BackingStore.Get<List<string>>("responsibilities"); }
            set { BackingStore.Set("responsibilities", value); }
        }

        public List<string> Schools
        {
            get { return BackingStore.Get<List<string>>("schools"); }
            set { BackingStore.Set("schools", value); }
        }

        public bool? ShowInAddressList
        {
            get { return BackingStore.Get<bool?>("showInAddressList"); }
            set { BackingStore.Set("showInAddressList", value); }
        }

        public global::Microsoft.Graph.Beta.Models.SignInActivity SignInActivity
        {
            get { return BackingStore.Get<global::Microsoft.Graph.Beta.Models.SignInActivity>("signInActivity"); }
            set { BackingStore.Set("signInActivity", value); }
        }

        public DateTimeOffset? SignInSessionsValidFromDateTime
        {
            get { return BackingStore.Get<DateTimeOffset?>("signInSessionsValidFromDateTime"); }
            set { BackingStore.Set("signInSessionsValidFromDateTime", value); }
        }

        public List<string> Skills
        {
            get { return BackingStore.Get<List<string>>("skills"); }
            set { BackingStore.Set("skills", value); }
        }

        public string State
        {
            get { return BackingStore.Get<string>("state"); }
            set { BackingStore.Set("state", value); }
        }

        public string StreetAddress
        {
            get { return BackingStore.Get<string>("streetAddress"); }
            set { BackingStore.Set("streetAddress", value); }
        }

        public string Surname
        {
            get { return BackingStore.Get<string>("surname"); }
            set { BackingStore.Set("surname", value); }
        }

        public string UsageLocation
        {
            get { return BackingStore.Get<string>("usageLocation"); }
            set { BackingStore.Set("usageLocation", value); }
        }

        public string UserPrincipalName
        {
            get { return BackingStore.Get<string>("userPrincipalName"); }
            set { BackingStore.Set("userPrincipalName", value); }
        }

        public string UserType
        {
            get { return BackingStore.Get<string>("userType"); }
            set { BackingStore.Set("userType", value); }
        }

        public User() : base()
        {
            OdataType = "#microsoft.graph.user";
        }

        public static new User CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new User();
        }

        /// <summary>
        /// The library class maps further keys, for example identities and
        /// onPremisesSamAccountName. None of them has an entry in this table, so parsing a user
        /// gives no typed value for them, and Serialize below writes no such property either.
        /// </summary>
        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "aboutMe", n => { AboutMe = n.GetStringValue(); } },
                { "accountEnabled", n => { AccountEnabled = n.GetBoolValue(); } },
                { "ageGroup", n => { AgeGroup = n.GetStringValue(); } },
                { "assignedLicenses", n => { AssignedLicenses = n.GetCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.AssignedLicense>(global::Microsoft.Graph.Beta.Models.AssignedLicense.CreateFromDiscriminatorValue)?.ToList(); } },
                { "birthday", n => { Birthday = n.GetDateTimeOffsetValue(); } },
                { "businessPhones", n => { BusinessPhones = n.GetCollectionOfPrimitiveValues<string>()?.ToList(); } },
                { "city", n => { City = n.GetStringValue(); } },
                { "companyName", n => { CompanyName = n.GetStringValue(); } },
                { "consentProvidedForMinor", n => { ConsentProvidedForMinor = n.GetStringValue(); } },
                { "country", n => { Country = n.GetStringValue(); } },
                { "createdDateTime", n => { CreatedDateTime = n.GetDateTimeOffsetValue(); } },
                { "creationType", n => { CreationType = n.GetStringValue(); } },
                { "department", n => { Department = n.GetStringValue(); } },
                { "displayName", n => { DisplayName = n.GetStringValue(); } },
                { "employeeHireDate", n => { EmployeeHireDate = n.GetDateTimeOffsetValue(); } },
                { "employeeId", n => { EmployeeId = n.GetStringValue(); } },
                { "employeeLeaveDateTime", n => { EmployeeLeaveDateTime = n.GetDateTimeOffsetValue(); } },
                { "employeeOrgData", n => { EmployeeOrgData = n.GetObjectValue<global::Microsoft.Graph.Beta.Models.EmployeeOrgData>(global::Microsoft.Graph.Beta.Models.EmployeeOrgData.CreateFromDiscriminatorValue); } },
                { "employeeType", n => { EmployeeType = n.GetStringValue(); } },
                { "faxNumber", n => { FaxNumber = n.GetStringValue(); } },
                { "givenName", n => { GivenName = n.GetStringValue(); } },
                { "interests", n => { Interests = n.GetCollectionOfPrimitiveValues<string>()?.ToList(); } },
                { "jobTitle", n => { JobTitle = n.GetStringValue(); } },
                { "lastPasswordChangeDateTime", n => { LastPasswordChangeDateTime = n.GetDateTimeOffsetValue(); } },
                { "mail", n => { Mail = n.GetStringValue(); } },
                { "mailNickname", n => { MailNickname = n.GetStringValue(); } },
                { "manager", n => { Manager = n.GetObjectValue<global::Microsoft.Graph.Beta.Models.DirectoryObject>(global::Microsoft.Graph.Beta.Models.DirectoryObject.CreateFromDiscriminatorValue); } },
                { "mobilePhone", n => { MobilePhone = n.GetStringValue(); } },
                { "mySite", n => { MySite = n.GetStringValue(); } },
                { "officeLocation", n => { OfficeLocation = n.GetStringValue(); } },
                { "onPremisesDomainName", n => { OnPremisesDomainName = n.GetStringValue(); } },
                { "onPremisesImmutableId", n => { OnPremisesImmutableId = n.GetStringValue(); } },
                { "onPremisesLastSyncDateTime", n => { OnPremisesLastSyncDateTime = n.GetDateTimeOffsetValue(); } },
                { "onPremisesSecurityIdentifier", n => { OnPremisesSecurityIdentifier = n.GetStringValue(); } },
                { "onPremisesSyncEnabled", n => { OnPremisesSyncEnabled = n.GetBoolValue(); } },
                { "otherMails", n => { OtherMails = n.GetCollectionOfPrimitiveValues<string>()?.ToList(); } },
                { "passwordPolicies", n => { PasswordPolicies = n.GetStringValue(); } },
                { "passwordProfile", n => { PasswordProfile = n.GetObjectValue<global::Microsoft.Graph.Beta.Models.PasswordProfile>(global::Microsoft.Graph.Beta.Models.PasswordProfile.CreateFromDiscriminatorValue); } },
                { "pastProjects", n => { PastProjects = n.GetCollectionOfPrimitiveValues<string>()?.ToList(); } },
                { "postalCode", n => { PostalCode = n.GetStringValue(); } },
                { "preferredLanguage", n => { PreferredLanguage = n.GetStringValue(); } },
                { "proxyAddresses", n => { ProxyAddresses = n.GetCollectionOfPrimitiveValues<string>()?.ToList(); } },
                { "responsibilities", n => { Responsibilities = n.GetCollectionOfPrimitiveValues<string>()?.ToList(); } },
                { "schools", n => { Schools = n.GetCollectionOfPrimitiveValues<string>()?.ToList(); } },
                { "showInAddressList", n => { ShowInAddressList = n.GetBoolValue(); } },
                { "signInActivity", n => { SignInActivity = n.GetObjectValue<global::Microsoft.Graph.Beta.Models.SignInActivity>(global::Microsoft.Graph.Beta.Models.SignInActivity.CreateFromDiscriminatorValue); } },
                { "signInSessionsValidFromDateTime", n => { SignInSessionsValidFromDateTime = n.GetDateTimeOffsetValue(); } },
                { "skills", n => { Skills = n.GetCollectionOfPrimitiveValues<string>()?.ToList(); } },
                { "state", n => { State = n.GetStringValue(); } },
                { "streetAddress", n => { StreetAddress = n.GetStringValue(); } },
                { "surname", n => { Surname = n.GetStringValue(); } },
                { "usageLocation", n => { UsageLocation = n.GetStringValue(); } },
                { "userPrincipalName", n => { UserPrincipalName = n.GetStringValue(); } },
                { "userType", n => { UserType = n.GetStringValue(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteStringValue("aboutMe", AboutMe);
            writer.WriteBoolValue("accountEnabled", AccountEnabled);
            writer.WriteStringValue("ageGroup", AgeGroup);
            writer.WriteCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.AssignedLicense>("assignedLicenses", AssignedLicenses);
            writer.WriteDateTimeOffsetValue("birthday", Birthday);
            writer.WriteCollectionOfPrimitiveValues<string>("businessPhones", BusinessPhones);
            writer.WriteStringValue("city", City);
            writer.WriteStringValue("companyName", CompanyName);
            writer.WriteStringValue("consentProvidedForMinor", ConsentProvidedForMinor);
            writer.WriteStringValue("country", Country);
            writer.WriteDateTimeOffsetValue("createdDateTime", CreatedDateTime);
            writer.WriteStringValue("creationType", CreationType);
            writer.WriteStringValue("department", Department);
            writer.WriteStringValue("displayName", DisplayName);
            writer.WriteDateTimeOffsetValue("employeeHireDate", EmployeeHireDate);
            writer.WriteStringValue("employeeId", EmployeeId);
            writer.WriteDateTimeOffsetValue("employeeLeaveDateTime", EmployeeLeaveDateTime);
            writer.WriteObjectValue<global::Microsoft.Graph.Beta.Models.EmployeeOrgData>("employeeOrgData", EmployeeOrgData);
            writer.WriteStringValue("employeeType", EmployeeType);
            writer.WriteStringValue("faxNumber", FaxNumber);
            writer.WriteStringValue("givenName", GivenName);
            writer.WriteCollectionOfPrimitiveValues<string>("interests", Interests);
            writer.WriteStringValue("jobTitle", JobTitle);
            writer.WriteDateTimeOffsetValue("lastPasswordChangeDateTime", LastPasswordChangeDateTime);
            writer.WriteStringValue("mail", Mail);
            writer.WriteStringValue("mailNickname", MailNickname);
            writer.WriteObjectValue<global::Microsoft.Graph.Beta.Models.DirectoryObject>("manager", Manager);
            writer.WriteStringValue("mobilePhone", MobilePhone);
            writer.WriteStringValue("mySite", MySite);
            writer.WriteStringValue("officeLocation", OfficeLocation);
            writer.WriteStringValue("onPremisesDomainName", OnPremisesDomainName);
            writer.WriteStringValue("onPremisesImmutableId", OnPremisesImmutableId);
            writer.WriteDateTimeOffsetValue("onPremisesLastSyncDateTime", OnPremisesLastSyncDateTime);
            writer.WriteStringValue("onPremisesSecurityIdentifier", OnPremisesSecurityIdentifier);
            writer.WriteBoolValue("onPremisesSyncEnabled", OnPremisesSyncEnabled);
            writer.WriteCollectionOfPrimitiveValues<string>("otherMails", OtherMails);
            writer.WriteStringValue("passwordPolicies", PasswordPolicies);
            writer.WriteObjectValue<global::Microsoft.Graph.Beta.Models.PasswordProfile>("passwordProfile", PasswordProfile);
            writer.WriteCollectionOfPrimitiveValues<string>("pastProjects", PastProjects);
            writer.WriteStringValue("postalCode", PostalCode);
            writer.WriteStringValue("preferredLanguage", PreferredLanguage);
            writer.WriteCollectionOfPrimitiveValues<string>("proxyAddresses", ProxyAddresses);
            writer.WriteCollectionOfPrimitiveValues<string>("responsibilities", Responsibilities);
            writer.WriteCollectionOfPrimitiveValues<string>("schools", Schools);
            writer.WriteBoolValue("showInAddressList", ShowInAddressList);
            writer.WriteObjectValue<global::Microsoft.Graph.Beta.Models.SignInActivity>("signInActivity", SignInActivity);
            writer.WriteDateTimeOffsetValue("signInSessionsValidFromDateTime", SignInSessionsValidFromDateTime);
            writer.WriteCollectionOfPrimitiveValues<string>("skills", Skills);
            writer.WriteStringValue("state", State);
            writer.WriteStringValue("streetAddress", StreetAddress);
            writer.WriteStringValue("surname", Surname);
            writer.WriteStringValue("usageLocation", UsageLocation);
            writer.WriteStringValue("userPrincipalName", UserPrincipalName);
            writer.WriteStringValue("userType", UserType);
        }
    }
}
