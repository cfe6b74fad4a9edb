using System;

namespace Daldalio.Adaxes.Directory.Serialization
{
	/// <summary>
	/// This attribute links a directory attribute with a field/property.
	/// </summary>
	/// <seealso cref="DirectorySerializableAttribute"/>
	/// <remarks>
	/// Any serializable types are applicable as the types of the marked fields/properties.
	/// </remarks>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class DirectorySerializableMemberAttribute : Attribute
	{
		/// <summary>
		/// The LDAP display name of the directory attribute this member maps to.
		/// </summary>
		private readonly string ldapAttribute;
		/// <summary>
		/// Mutable because it is set as a named argument in the attribute usage.
		/// </summary>
		private object defaultValue;

		#region Constructors

		/// <param name="ldapAttribute"><see cref="LdapAttribute"/></param>
		public DirectorySerializableMemberAttribute(string ldapAttribute)
		{
			this.ldapAttribute = ldapAttribute;
		}

		#endregion

		/// <value>
		/// The attribute in the directory the value of which is serialized from this field/property.
		/// </value>
		public string LdapAttribute
		{
			get { return ldapAttribute; }
		}

		/// <summary>
		/// The value that is being assigned to the field/property when the appropriate attribute does not exist in the directory.<br/>
		/// Used instead of <see cref="Xml.Serialization.DefaultValueAttribute"/> which is not supported.
		/// </summary>
		/// <value>
		/// If the field/property type is a class the default value should be an instance of that type;
		/// if the field/property type is an interface - an instance of a class that implements this interface.
		/// </value>
		public object DefaultValue
		{
			// Applied only when the attribute is absent or has no values. When this is null, value
			// types get their zero value, such as 0 or false, and reference types get null.
			get { return defaultValue; }
			set { defaultValue = value; }
		}
	}
}
