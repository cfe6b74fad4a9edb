using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// The schema of one Active Directory naming context: an LDAP schema whose syntaxes,
	/// attribute types and object classes are also seen as their NTDS forms.
	/// </summary>
	public interface INtdsSchema : ILdapSchema
	{
		NtdsContextIdentifier ContextId { get; }

		String DistinguishedName { get; }

		DateTime ModifyTimestamp { get; }

		new ReadOnlyCollection<NtdsAttributeSyntax> AttributeSyntaxes { get; }

		new ReadOnlyCollection<NtdsAttributeType> AttributeTypes { get; }

		new ReadOnlyCollection<NtdsObjectClass> ObjectClasses { get; }

		NtdsAttributeSyntax GetAttributeSyntax(String oid, Int32 xomSyntax, Byte[] xomObjectClass);

		new NtdsAttributeType GetAttributeType(String oidOrName);

		new NtdsObjectClass GetObjectClass(String oidOrName);

		NtdsAttributeSyntax[] Find(Predicate<NtdsAttributeSyntax> match);

		NtdsAttributeType[] Find(Predicate<NtdsAttributeType> match);

		NtdsObjectClass[] Find(Predicate<NtdsObjectClass> match);

		NtdsAttributeSyntax TryGetAttributeSyntax(String oid, Int32 xomSyntax, Byte[] xomObjectClass);

		new NtdsAttributeType TryGetAttributeType(String oidOrName);

		new NtdsObjectClass TryGetObjectClass(String oidOrName);
	}
}
