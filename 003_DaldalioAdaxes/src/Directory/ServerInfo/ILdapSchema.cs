/*
 * Declares read access to the eight kinds of RFC 4512 schema elements. For each kind there is a
 * read-only collection of all elements, a Get lookup, a predicate Find that returns an array and a
 * TryGet lookup. INtdsSchema builds on this interface and narrows the syntax, attribute type and
 * object class members to their NTDS forms.
 */
using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// An LDAP schema (RFC 4512): attribute syntaxes, attribute types, object classes, matching
	/// rules and their uses, content rules, structure rules and name forms.
	/// </summary>
	public interface ILdapSchema
	{
		ReadOnlyCollection<LdapAttributeSyntax> AttributeSyntaxes { get; }

		ReadOnlyCollection<LdapAttributeType> AttributeTypes { get; }

		ReadOnlyCollection<LdapObjectClass> ObjectClasses { get; }

		ReadOnlyCollection<LdapMatchingRule> MatchingRules { get; }

		ReadOnlyCollection<LdapMatchingRuleUse> MatchingRuleUses { get; }

		ReadOnlyCollection<LdapContentRule> ContentRules { get; }

		ReadOnlyCollection<LdapStructureRule> StructureRules { get; }

		ReadOnlyCollection<LdapNameForm> NameForms { get; }

		/// <summary>
		/// Syntaxes are looked up by OID alone; every other element kind is looked up by OID or
		/// name.
		/// </summary>
		LdapAttributeSyntax GetAttributeSyntax(String oid);

		LdapAttributeType GetAttributeType(String oidOrName);

		LdapObjectClass GetObjectClass(String oidOrName);

		LdapMatchingRule GetMatchingRule(String oidOrName);

		LdapMatchingRuleUse GetMatchingRuleUse(String oidOrName);

		LdapContentRule GetContentRule(String oidOrName);

		LdapStructureRule GetStructureRule(String oidOrName);

		LdapNameForm GetNameForm(String oidOrName);

		/// <summary>
		/// The eight Find overloads differ only in their delegate type, so a lambda whose parameter
		/// type is not stated can be ambiguous; state the type or pass a typed Predicate.
		/// </summary>
		LdapAttributeSyntax[] Find(Predicate<LdapAttributeSyntax> match);

		LdapAttributeType[] Find(Predicate<LdapAttributeType> match);

		LdapObjectClass[] Find(Predicate<LdapObjectClass> match);

		LdapMatchingRule[] Find(Predicate<LdapMatchingRule> match);

		LdapMatchingRuleUse[] Find(Predicate<LdapMatchingRuleUse> match);

		LdapContentRule[] Find(Predicate<LdapContentRule> match);

		LdapStructureRule[] Find(Predicate<LdapStructureRule> match);

		LdapNameForm[] Find(Predicate<LdapNameForm> match);

		/// <summary>
		/// Each TryGet mirrors the Get of the same element kind and takes the same key.
		/// </summary>
		LdapAttributeSyntax TryGetAttributeSyntax(String oid);

		LdapAttributeType TryGetAttributeType(String oidOrName);

		LdapObjectClass TryGetObjectClass(String oidOrName);

		LdapMatchingRule TryGetMatchingRule(String oidOrName);

		LdapMatchingRuleUse TryGetMatchingRuleUse(String oidOrName);

		LdapContentRule TryGetContentRule(String oidOrName);

		LdapStructureRule TryGetStructureRule(String oidOrName);

		LdapNameForm TryGetNameForm(String oidOrName);
	}
}
