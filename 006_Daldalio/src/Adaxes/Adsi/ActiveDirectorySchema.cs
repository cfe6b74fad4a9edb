using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Names of the Active Directory schema that the directory object classes read and write:
	/// attribute names and class names, the same names that <see cref="AttributeNames"/> and
	/// <see cref="ObjectClassNames"/> hold.
	/// </summary>
	internal static class ActiveDirectorySchema
	{
		public static class Attributes
		{
			public const string Cn = AttributeNames.CN;
			public const string DC = AttributeNames.DC;
			public const string DisplayName = AttributeNames.DisplayName;
			public const string DistinguishedName = AttributeNames.DistinguishedName;
			public const string GivenName = AttributeNames.GivenName;
			public const string Mail = AttributeNames.Mail;
			public const string Name = AttributeNames.Name;
			public const string NTSecurityDescriptor = AttributeNames.NTSecurityDescriptor;
			public const string ObjectClass = AttributeNames.ObjectClass;
			public const string ObjectGuid = AttributeNames.ObjectGuid;
			public const string Sn = AttributeNames.SN;
			public const string TelephoneNumber = AttributeNames.TelephoneNumber;
		}

		public static class Classes
		{
			public const string Top = ObjectClassNames.Top;
		}
	}
}
