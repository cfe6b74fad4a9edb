using System;
using PSObject = System.Management.Automation.PSObject;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Represents a PowerShell security principal with a collection of additional properties
	/// calculated by Exchange.
	/// </summary>
	internal class ExtendedSecurityPrincipalPropertySet : ADObjectPropertySet
   {
		/// <summary>
		/// These names are the shell property keys used by the getters and setters.
		/// </summary>
		private const string SidName = "SID";
		private const string TypeFieldName = "Type";
		private const string UserFriendlyNameName = "UserFriendlyName";

		/// <summary>
		/// Maps the shell's type value onto SecurityPrincipalType.
		/// </summary>
		private static readonly EnumPSPropertyConverter TypeConverter = new EnumPSPropertyConverter(typeof (SecurityPrincipalType));

		/// <summary>
		/// Initializes a new instance of the <see cref="ExtendedSecurityPrincipalPropertySet"/> class.
		/// </summary>
		public ExtendedSecurityPrincipalPropertySet()
		{
			// Registers SID, Type and UserFriendlyName on top of the AD object properties from the
			// base.
			Properties.Add(SidName, new PSProperty(SidName, StringPSPropertyConverter.Instance));
			Properties.Add(TypeFieldName, new PSProperty(TypeFieldName, TypeConverter));
			Properties.Add(UserFriendlyNameName, new PSProperty(UserFriendlyNameName, StringPSPropertyConverter.Instance));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExtendedSecurityPrincipalPropertySet"/> class.
		/// </summary>
		/// <param name="guid">The guid.</param>
		/// <param name="distinguishedName">Name of the distinguished.</param>
		/// <param name="sid">The sid.</param>
		/// <param name="type">The type.</param>
		/// <param name="displayName">The display name.</param>
		/// <param name="userFriendlyName">Name of the user friendly.</param>
		public ExtendedSecurityPrincipalPropertySet(Guid guid, string distinguishedName, string sid, SecurityPrincipalType type, string displayName, string userFriendlyName)
			: this()
		{
			// The values are set through the private setters, after the parameterless
			// constructor has added their entries.
			Sid = sid;
			Guid = guid;
			DistinguishedName = distinguishedName;
			Type = type;
			DisplayName = displayName;
			UserFriendlyName = userFriendlyName;
		}

		/// <summary>
		/// Gets or sets the sid.
		/// </summary>
		/// <value>The sid.</value>
		public string Sid
		{
			get { return Properties[SidName].GetValueAs<string>(); }
			private set { Properties[SidName].Value = value; }
		}

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>The type.</value>
		public SecurityPrincipalType Type
		{
			// The Type value is read through the enum converter registered for this key.
			get { return (SecurityPrincipalType)Properties[TypeFieldName].GetValueAs<SecurityPrincipalType>(); }
			private set { Properties[TypeFieldName].Value = value; }
		}

		/// <summary>
		/// Gets or sets the name of the user friendly.
		/// </summary>
		/// <value>The name of the user friendly.</value>
		public string UserFriendlyName
		{
			get { return Properties[UserFriendlyNameName].GetValueAs<string>(); }
			private set { Properties[UserFriendlyNameName].Value = value; }
		}
	}
}
