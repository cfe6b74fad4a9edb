using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// The schema of one Active Directory naming context, with the NTDS views of its syntaxes,
	/// attribute types and object classes.
	/// </summary>
	public interface INtdsSchema
	{
		NtdsContextIdentifier ContextId { get; }

		String DistinguishedName { get; }

		DateTime ModifyTimestamp { get; }

		ReadOnlyCollection<NtdsAttributeSyntax> AttributeSyntaxes { get; }

		ReadOnlyCollection<NtdsAttributeType> AttributeTypes { get; }

		ReadOnlyCollection<NtdsObjectClass> ObjectClasses { get; }

		ReadOnlyCollection<LdapMatchingRule> MatchingRules { get; }

		ReadOnlyCollection<LdapContentRule> ContentRules { get; }

		NtdsAttributeSyntax GetAttributeSyntax(String oid, Int32 xomSyntax, Byte[] xomObjectClass);

		NtdsAttributeType GetAttributeType(String oidOrName);

		NtdsObjectClass GetObjectClass(String oidOrName);

		LdapMatchingRule GetMatchingRule(String oidOrName);

		LdapContentRule GetContentRule(String oidOrName);

		NtdsAttributeSyntax[] Find(Predicate<NtdsAttributeSyntax> match);

		NtdsAttributeType[] Find(Predicate<NtdsAttributeType> match);

		NtdsObjectClass[] Find(Predicate<NtdsObjectClass> match);

		NtdsAttributeSyntax TryGetAttributeSyntax(String oid, Int32 xomSyntax, Byte[] xomObjectClass);

		NtdsAttributeType TryGetAttributeType(String oidOrName);

		NtdsObjectClass TryGetObjectClass(String oidOrName);

		LdapMatchingRule TryGetMatchingRule(String oidOrName);

		LdapContentRule TryGetContentRule(String oidOrName);
	}
}
