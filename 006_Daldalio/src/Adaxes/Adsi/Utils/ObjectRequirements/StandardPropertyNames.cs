using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Utils.ObjectRequirements
{
	/// <summary>
	/// Names of the directory properties whose values reference other objects and that the
	/// property value requirements treat specially (membership, address book roots, the accounts
	/// allowed to delegate or to retrieve a managed password); the same names <see cref="AttributeNames"/> holds.
	/// </summary>
	internal static class StandardPropertyNames
	{
		public const string AddressBookRoots = AttributeNames.AddressBookRoots;
		public const string DefaultGroup = AttributeNames.DefaultGroup;
		public const string Member = AttributeNames.Member;
		public const string MemberOf = AttributeNames.MemberOf;
		public const string NonSecurityMember = AttributeNames.NonSecurityMember;
		public const string PrincipalsAllowedToDelegateToAccount = AttributeNames.AdmPrincipalsAllowedToDelegateToAccount;
		public const string PrincipalsAllowedToRetrieveManagedPassword = AttributeNames.AdmPrincipalsAllowedToRetrieveManagedPassword;
	}
}
