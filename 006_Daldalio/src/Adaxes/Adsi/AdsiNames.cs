/*
 * Gives each LDAP attribute name a constant whose identifier is spelled as the directory spells
 * it, lower camel case included, while the value comes from one source, AttributeNames. Because
 * they are const, they can serve as switch labels, and their values are compiled into each use.
 */
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// LDAP names of the attributes that the user object's ADSI properties read and write, spelled
	/// as the directory spells them; each is the same name that <see cref="AttributeNames"/> holds.
	/// </summary>
	internal static class AdsiNames
	{
		public const string department = AttributeNames.Department;
		public const string description = AttributeNames.Description;
		public const string displayName = AttributeNames.DisplayName;
		public const string division = AttributeNames.Division;
		public const string employeeID = AttributeNames.EmployeeId;
		public const string facsimileTelephoneNumber = AttributeNames.FacsimileTelephoneNumber;
		public const string generationQualifier = AttributeNames.GenerationQualifier;
		public const string givenName = AttributeNames.GivenName;
		public const string homeDirectory = AttributeNames.HomeDirectory;
		public const string homePhone = AttributeNames.HomePhone;
		public const string mail = AttributeNames.Mail;
		public const string manager = AttributeNames.Manager;
		public const string memberOf = AttributeNames.MemberOf;
		public const string middleName = AttributeNames.MiddleName;
		public const string mobile = AttributeNames.Mobile;
		/// <summary>
		/// This is the attribute that ADS_RECIPIENTTYPE_ENUM in this document describes; that enum
		/// is long-based because its value 0x80000000 is 2147483648, one more than int.MaxValue.
		/// </summary>
		public const string msExchRecipientTypeDetails = AttributeNames.MsExchRecipientTypeDetails;
		public const string objectGuid = AttributeNames.ObjectGuid;
		/// <summary>
		/// objectGuid and objectSid keep the directory's camel casing, unlike the source members
		/// ObjectGuid and ObjectSid.
		/// </summary>
		public const string objectSid = AttributeNames.ObjectSid;
		public const string pager = AttributeNames.Pager;
		public const string personalTitle = AttributeNames.PersonalTitle;
		public const string physicalDeliveryOfficeName = AttributeNames.PhysicalDeliveryOfficeName;
		public const string postalAddress = AttributeNames.PostalAddress;
		public const string postalCode = AttributeNames.PostalCode;
		public const string profilePath = AttributeNames.ProfilePath;
		public const string pwdLastSet = AttributeNames.PwdLastSet;
		/// <summary>
		/// The identifier keeps the directory spelling sAMAccountName, while the source member is
		/// SamAccountName.
		/// </summary>
		public const string sAMAccountName = AttributeNames.SamAccountName;
		public const string scriptPath = AttributeNames.ScriptPath;
		public const string seeAlso = AttributeNames.SeeAlso;
		/// <summary>
		/// sn is the surname attribute; its source member is AttributeNames.SN.
		/// </summary>
		public const string sn = AttributeNames.SN;
		public const string telephoneNumber = AttributeNames.TelephoneNumber;
		public const string thumbnailPhoto = AttributeNames.ThumbnailPhoto;
		public const string title = AttributeNames.Title;
		public const string unicodePwd = AttributeNames.UnicodePwd;
		public const string userAccountControl = AttributeNames.UserAccountControl;
		public const string userPrincipalName = AttributeNames.UserPrincipalName;
		/// <summary>
		/// The identifier wWWHomePage follows the directory's casing exactly, unlike the source
		/// member WwwHomePage.
		/// </summary>
		public const string wWWHomePage = AttributeNames.WwwHomePage;
	}
}
