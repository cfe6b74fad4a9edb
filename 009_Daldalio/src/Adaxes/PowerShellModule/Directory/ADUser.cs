/*
 * Describes a directory user as a kind of ADAccount, with ADUserTypeDescriptor tied to the class
 * through the TypeDescriptor attribute. The string constants are internal, so only code in this
 * assembly can use them as the user's property names in place of repeated literals. The class adds
 * no state or behaviour of its own, and both constructors defer to ADAccount.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	/// <summary>
	/// TypeDescriptorAttribute rejects any type not derived from ADEntityTypeDescriptor when the
	/// attribute is constructed, so ADUserTypeDescriptor has to keep that base class.
	/// </summary>
	[TypeDescriptor(typeof(ADUserTypeDescriptor))]
	public class ADUser : ADAccount
	{
		/// <summary>
		/// Each value matches its constant's name without the PropertyName suffix, so renaming a
		/// value changes the property name that callers see.
		/// </summary>
		internal const string CityPropertyName = "City";
		internal const string CompanyPropertyName = "Company";
		internal const string CountryPropertyName = "Country";
		internal const string DepartmentPropertyName = "Department";
		internal const string DivisionPropertyName = "Division";
		internal const string EmailAddressPropertyName = "EmailAddress";
		internal const string EmployeeIDPropertyName = "EmployeeID";
		internal const string EmployeeNumberPropertyName = "EmployeeNumber";
		internal const string FaxPropertyName = "Fax";
		internal const string GivenNamePropertyName = "GivenName";
		internal const string HomeDirectoryPropertyName = "HomeDirectory";
		internal const string HomeDrivePropertyName = "HomeDrive";
		internal const string HomePhonePropertyName = "HomePhone";
		internal const string InitialsPropertyName = "Initials";
		internal const string LogonWorkstationsPropertyName = "LogonWorkstations";
		internal const string ManagerPropertyName = "Manager";
		internal const string MobilePhonePropertyName = "MobilePhone";
		internal const string OfficePropertyName = "Office";
		internal const string OfficePhonePropertyName = "OfficePhone";
		internal const string OrganizationPropertyName = "Organization";
		internal const string OtherNamePropertyName = "OtherName";
		internal const string POBoxPropertyName = "POBox";
		internal const string PostalCodePropertyName = "PostalCode";
		internal const string ProfilePathPropertyName = "ProfilePath";
		internal const string ScriptPathPropertyName = "ScriptPath";
		internal const string SmartcardLogonRequiredPropertyName = "SmartcardLogonRequired";
		internal const string StatePropertyName = "State";
		internal const string StreetAddressPropertyName = "StreetAddress";
		internal const string SurnamePropertyName = "Surname";
		internal const string TitlePropertyName = "Title";

		/// <summary>
		/// Creates a user with no AdsPath; any initial state comes from ADAccount.
		/// </summary>
		public ADUser()
		{
		}

		/// <summary>
		/// The path is handed straight to ADAccount, which does all of the path handling.
		/// </summary>
		public ADUser(AdsPath adsPath)
			: base(adsPath)
		{
		}
	}
}
