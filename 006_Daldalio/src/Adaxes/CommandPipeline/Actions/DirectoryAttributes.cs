/*
 * Gives the object-creation actions one list of the attribute names they read or set. Each
 * constant takes its value from the matching AttributeNames constant, never from a literal of its
 * own, so the two lists cannot differ in spelling. Because every member is const, each value is
 * copied into the code that uses it when that code compiles, and a change in AttributeNames
 * reaches that code only after it is rebuilt. The class holds no state and has no methods.
 */
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// LDAP names of the directory attributes, and of the product's own (Property...) properties,
	/// that creating an object reads or sets. Each name is the one <see cref="AttributeNames"/>
	/// declares.
	/// </summary>
	internal static class DirectoryAttributes
	{
		public const string AccountExpires = AttributeNames.AccountExpires;
		public const string Assistant = AttributeNames.Assistant;
		public const string CN = AttributeNames.CN;
		public const string Co = AttributeNames.Co;
		public const string Company = AttributeNames.Company;
		public const string DC = AttributeNames.DC;
		public const string Department = AttributeNames.Department;
		public const string Description = AttributeNames.Description;
		public const string DisplayName = AttributeNames.DisplayName;
		/// <summary>
		/// The constant is named EMail, but its value comes from AttributeNames.Mail; a search of
		/// AttributeNames for a member named EMail finds nothing.
		/// </summary>
		public const string EMail = AttributeNames.Mail;
		/// <summary>
		/// Only the casing of the constant's name differs from its source, EmployeeId.
		/// </summary>
		public const string EmployeeID = AttributeNames.EmployeeId;
		public const string EmployeeType = AttributeNames.EmployeeType;
		public const string FacsimileTelephoneNumber = AttributeNames.FacsimileTelephoneNumber;
		public const string GivenName = AttributeNames.GivenName;
		public const string GroupType = AttributeNames.GroupType;
		public const string HomePhone = AttributeNames.HomePhone;
		public const string HomePostalAddress = AttributeNames.HomePostalAddress;
		public const string Initials = AttributeNames.Initials;
		/// <summary>
		/// The constant is spelled IpPhone; its source member is spelled IPPhone. OtherIpPhone
		/// below follows the same pattern.
		/// </summary>
		public const string IpPhone = AttributeNames.IPPhone;
		public const string JpegPhoto = AttributeNames.JpegPhoto;
		public const string L = AttributeNames.L;
		public const string Location = AttributeNames.Location;
		public const string LogonHours = AttributeNames.LogonHours;
		/// <summary>
		/// The constant's name starts with MSExch; its source member starts with MsExch.
		/// </summary>
		public const string MSExchResourceCapacity = AttributeNames.MsExchResourceCapacity;
		public const string MailNickname = AttributeNames.MailNickname;
		public const string ManagedBy = AttributeNames.ManagedBy;
		public const string Manager = AttributeNames.Manager;
		public const string Mobile = AttributeNames.Mobile;
		public const string Name = AttributeNames.Name;
		public const string OU = AttributeNames.OU;
		public const string ObjectClass = AttributeNames.ObjectClass;
		public const string OtherFacsimileTelephoneNumber = AttributeNames.OtherFacsimileTelephoneNumber;
		public const string OtherHomePhone = AttributeNames.OtherHomePhone;
		public const string OtherIpPhone = AttributeNames.OtherIPPhone;
		public const string OtherMobile = AttributeNames.OtherMobile;
		public const string OtherPager = AttributeNames.OtherPager;
		public const string OtherTelephone = AttributeNames.OtherTelephone;
		public const string Pager = AttributeNames.Pager;
		public const string Photo = AttributeNames.Photo;
		public const string PhysicalDeliveryOfficeName = AttributeNames.PhysicalDeliveryOfficeName;
		public const string PostOfficeBox = AttributeNames.PostOfficeBox;
		public const string PostalCode = AttributeNames.PostalCode;
		/// <summary>
		/// The Property prefix, from here to PropertySyncDataOwnerPermanent, stands for the
		/// Adm-prefixed members of AttributeNames, the product's own properties. The lines around
		/// this group are plain directory attributes.
		/// </summary>
		public const string PropertyBusinessUnitMembershipRules = AttributeNames.AdmBusinessUnitMembershipRules;
		public const string PropertyCanNotChangePassword = AttributeNames.AdmCanNotChangePassword;
		public const string PropertyDefaultLocations = AttributeNames.AdmDefaultLocations;
		public const string PropertyDirectoryType = AttributeNames.AdmDirectoryType;
		public const string PropertyDomainNationalCloud = AttributeNames.AdmDomainNationalCloud;
		public const string PropertyDomainSyncedObjectManagement = AttributeNames.AdmDomainSyncedObjectManagement;
		public const string PropertyDomainTenantId = AttributeNames.AdmDomainTenantId;
		public const string PropertyGroupMembershipRulesXml = AttributeNames.AdmGroupMembershipRulesXml;
		public const string PropertyGroupMembershipType = AttributeNames.AdmGroupMembershipType;
		public const string PropertyGroupMembershipUpdateNow = AttributeNames.AdmGroupMembershipUpdateNow;
		public const string PropertyGroupMembershipUpdateScheduleXml = AttributeNames.AdmGroupMembershipUpdateScheduleXml;
		public const string PropertyManagedByList = AttributeNames.AdmManagedByList;
		public const string PropertySslUsage = AttributeNames.AdmSslUsage;
		/// <summary>
		/// Only the name comes from here. Whatever unit the Sec suffix implies is kept by the code
		/// that reads or writes the value.
		/// </summary>
		public const string PropertySyncDataIntervalSec = AttributeNames.AdmSyncDataIntervalSec;
		public const string PropertySyncDataOwner = AttributeNames.AdmSyncDataOwner;
		public const string PropertySyncDataOwnerPermanent = AttributeNames.AdmSyncDataOwnerPermanent;
		public const string PwdLastSet = AttributeNames.PwdLastSet;
		public const string SN = AttributeNames.SN;
		public const string SamAccountName = AttributeNames.SamAccountName;
		public const string Secretary = AttributeNames.Secretary;
		public const string St = AttributeNames.St;
		public const string TelephoneNumber = AttributeNames.TelephoneNumber;
		public const string ThumbnailPhoto = AttributeNames.ThumbnailPhoto;
		public const string Title = AttributeNames.Title;
		/// <summary>
		/// Creating an object with a password goes through this constant, whose value comes from
		/// AttributeNames.UnicodePwd.
		/// </summary>
		public const string UnicodePwd = AttributeNames.UnicodePwd;
		/// <summary>
		/// Url and WwwHomePage are two separate constants here. ADProperties maps the same two
		/// members under the names OtherHomePage and WebPage.
		/// </summary>
		public const string Url = AttributeNames.Url;
		public const string UserAccountControl = AttributeNames.UserAccountControl;
		/// <summary>
		/// This constant also maps to an Adm-prefixed member, but it has no Property prefix, so it
		/// stands apart from that group.
		/// </summary>
		public const string UserOrGroupThatCanJoinComputerToDomain = AttributeNames.AdmUserOrGroupThatCanJoinComputerToDomain;
		public const string UserPrincipalName = AttributeNames.UserPrincipalName;
		public const string WwwHomePage = AttributeNames.WwwHomePage;
	}
}
