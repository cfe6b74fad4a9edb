/*
 * Walks a criteria tree with visitors to find or resolve value references, and adds helpers that
 * append equality checks on binary GUID or SID values. ResolveValueReferences can clone the
 * criteria first, then runs a visitor that resolves references in simple items' properties and
 * values, and in advanced items' LDAP filters. The LDAP filters go through a second resolver whose
 * formatter writes LDAP-filter text, and the warnings from both resolvers are merged.
 * HasValueReferences runs a visitor whose Continue turns false at the first reference, which ends
 * the walk. The private AcceptVisitor overloads visit each compound item before its children and
 * check Continue after every step.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Directory.Criteria
{
	/// <summary>
	/// Provides useful extension methods for working with <see cref="Directory.Criteria"/>.
	/// </summary>
	public static class CriteriaExtensions
	{
		#region Value references

		/// <summary>
		/// Resolves value references in a criteria.
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="context"></param>
		/// <param name="options"></param>
		/// <param name="warnings"></param>
		/// <returns></returns>
		public static Criteria ResolveValueReferences(
			this Criteria instance,
			ResolveValueReferenceContext context,
			CriteriaResolveValueReferenceOptions options,
			out string[] warnings)
		{
			if (instance is null)
			{
				throw new ArgumentNullException(nameof(instance));
			}
			if (context is null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			var result = instance;

			// Without the ResolveInPlace flag, only a clone is resolved and returned, so the
			// caller's criteria stays unchanged. With the flag, the instance itself is changed and
			// returned.
			if ((options & CriteriaResolveValueReferenceOptions.ResolveInPlace) == 0)
			{
				result = result.Clone();
			}

			var _visitor = new ResolveValueReferenceCriteriaVisitor(context, options);
			AcceptVisitor(result, _visitor);

			// Warnings are read only after the whole tree has been visited, because both resolvers
			// collect them while the visitor runs.
			warnings = _visitor.GetWarnings();

			return result;
		}

		private class ResolveValueReferenceCriteriaVisitor : CriteriaVisitor
		{
			/// <summary>
			/// Operators listed here take values of a fixed type whatever the property's syntax.
			/// For example, a value for "contains" stays a string even on an integer property.
			/// Operators that are not listed fall back to detecting the property's syntax.
			/// </summary>
			private static readonly Dictionary<string, SyntaxType> operator2ValueSyntaxMap =
				new Dictionary<string, SyntaxType>(CriteriaOperators.Comparer)
				{
					{ "empty", SyntaxType.Boolean },
					{ "expired", SyntaxType.Boolean },

					{ "startsWith", SyntaxType.String },
					{ "notStartsWith", SyntaxType.String },
					{ "contains", SyntaxType.String },
					{ "notContains", SyntaxType.String },
					{ "endsWith", SyntaxType.String },
					{ "notEndsWith", SyntaxType.String },

					{ "willOccurInLessThan", SyntaxType.Int32 },
					{ "willOccurInMoreThan", SyntaxType.Int32 },
					{ "willOccurIn", SyntaxType.Int32 },
					{ "occurredLessThan", SyntaxType.Int32 },
					{ "occurredMoreThan", SyntaxType.Int32 },
					{ "occurredAgo", SyntaxType.Int32 },
				};

			/// <summary>
			/// The two resolvers share the alias resolver, value retriever and syntax detector, and
			/// differ only in how they format resolved values.
			/// </summary>
			private readonly SingleValueReferenceResolver defaultResolver;
			private readonly SingleValueReferenceResolver ldapFilterResolver;
			private readonly ResolveValueReferenceContext context;

			public ResolveValueReferenceCriteriaVisitor(
				ResolveValueReferenceContext context,
				CriteriaResolveValueReferenceOptions options)
			{
				this.context = context;
				this.defaultResolver = new SingleValueReferenceResolver(
					context,
					Strings.MessageInvalidValRefTemplate,
					Strings.MessageInvalidValRefsTemplate,
					Strings.MessageResolvedEmptyStrTemplate);

				var ldapFilterFormatter = new LdapFilterPropertyValueFormatter(
					(options & CriteriaResolveValueReferenceOptions.SkipEscapeForLdapFilter) != 0);
				// A separate context is built so that the LDAP formatter is set here and the
				// caller's context keeps its own ValueFormatter.
				var ldapFilterContext = new ResolveValueReferenceContext(
					context.AliasResolver, context.ValueRetriever, context.SyntaxDetector)
				{
					ValueFormatter = ldapFilterFormatter
				};
				this.ldapFilterResolver = new SingleValueReferenceResolver(
					ldapFilterContext,
					Strings.MessageInvalidValRefTemplate,
					Strings.MessageInvalidValRefsTemplate,
					Strings.MessageResolvedEmptyStrTemplate);
			}

			public override void Visit(SimpleCriteriaItem item)
			{
				// A reference in the property name is resolved as plain text, with no type
				// conversion.
				if (ValueReferenceExpression.ContainsValueReferencesDelimiter(item.Property))
				{
					item.Property = this.defaultResolver.ResolveValueReference(item.Property);
				}

				// Values are replaced at the same index, so the count never changes. Non-string
				// values are skipped because only strings can hold references.
				for (int i = item.Values.Count - 1; i >= 0; i--)
				{
					if (item.Values[i] is string strValue
						&& ValueReferenceExpression.ContainsValueReferencesDelimiter(strValue))
					{
						var resolved = this.defaultResolver.ResolveValueReference(strValue);

						// The resolved string is converted to the expected syntax. For example,
						// with "willOccurIn" a value that resolves to "30" becomes the Int32 30.
						// If the conversion throws, the resolved string is stored instead.
						try
						{
							var expectedType = this.GetExpectedValueSyntax(item);
							item.Values[i] = expectedType.FromAny(resolved, LocalizationContext.Current);
						}
						catch (Exception)
						{
							item.Values[i] = resolved;
						}
					}
				}
			}

			/// <summary>
			/// The operator map takes priority; the property's detected syntax is used only for
			/// operators it lacks.
			/// </summary>
			private Syntax GetExpectedValueSyntax(SimpleCriteriaItem item)
			{
				if (operator2ValueSyntaxMap.TryGetValue(item.Operator, out var syntaxType))
				{
					return Syntax.GetSyntax(syntaxType);
				}

				return this.context.SyntaxDetector.DetectSyntax(item.Property);
			}

			public override void Visit(AdvancedCriteriaItem item)
			{
				if (!ValueReferenceExpression.ContainsValueReferencesDelimiter(item.LdapFilter))
				{
					return;
				}

				// The whole filter text is resolved, and referenced values are inserted through
				// LdapFilterPropertyValueFormatter.
				item.LdapFilter = this.ldapFilterResolver.ResolveValueReference(item.LdapFilter);
			}

			/// <summary>
			/// Default-resolver warnings come first, followed by the LDAP-filter warnings. A shared
			/// empty array is returned when both lists are empty.
			/// </summary>
			public string[] GetWarnings()
			{
				var defaultWarnings = this.defaultResolver.Warnings;
				var ldapFilterWarnings = this.ldapFilterResolver.Warnings;

				if (defaultWarnings.Length == 0 && ldapFilterWarnings.Length == 0)
				{
					return Array.Empty<string>();
				}

				var result = new string[defaultWarnings.Length + ldapFilterWarnings.Length];
				defaultWarnings.CopyTo(result, 0);
				ldapFilterWarnings.CopyTo(result, defaultWarnings.Length);

				return result;
			}
		}

		/// <summary>
		/// A property value formatter for LDAP filters.
		/// </summary>
		internal class LdapFilterPropertyValueFormatter : Utils.ValueReferences.PropertyValueFormatter
		{
			/// <summary>
			/// Set from the SkipEscapeForLdapFilter option.
			/// </summary>
			private readonly bool skipEscaping;

			public LdapFilterPropertyValueFormatter(bool skipEscaping)
			{
				this.skipEscaping = skipEscaping;
			}

			/// <summary>
			/// The syntax is detected from the property name. A null value gives null when escaping
			/// is skipped; otherwise it gives the syntax's LDAP form of null. Other values are
			/// converted to that syntax first. Only string-based syntaxes return raw text when
			/// escaping is skipped; every other syntax still goes through ToLdapFilter.
			/// </summary>
			public override string ConvertToString(
				string propertyName,
				object val,
				IPropertySyntaxDetector syntaxDetector)
			{
				var syntax = syntaxDetector.DetectSyntax(propertyName);
				if (val is null)
				{
					return this.skipEscaping
						? null
						: syntax.ToLdapFilter(null, EscapeLdapFilterOptions.None);
				}

				val = syntax.FromAny(val, LocalizationContext.Current);

				if (syntax.Type.GetBaseSyntax() == SyntaxType.String
					&& this.skipEscaping)
				{
					return val.ToString();
				}
				return syntax.ToLdapFilter(val, EscapeLdapFilterOptions.None);
			}
		}

		/// <summary>
		/// Sets a flag at the first value reference it finds, and Continue then becomes false so
		/// that the traversal stops.
		/// </summary>
		private class HasValueReferenceCriteriaVisitor : CriteriaVisitor
		{
			private bool hasValueReferences;

			public override bool Continue => base.Continue && !this.hasValueReferences;

			public override void Visit(SimpleCriteriaItem item)
			{
				// A reference in the property ends the check for this item without looking at its
				// values.
				if (ValueReferenceExpression.ContainsValueReferencesDelimiter(item.Property))
				{
					this.hasValueReferences = true;
					return;
				}

				// Stops at the first string value that holds a reference delimiter.
				for (int i = item.Values.Count - 1; i >= 0; i--)
				{
					if (item.Values[i] is string strValue
						&& ValueReferenceExpression.ContainsValueReferencesDelimiter(strValue))
					{
						this.hasValueReferences = true;
						return;
					}
				}
			}

			public override void Visit(AdvancedCriteriaItem item)
			{
				if (ValueReferenceExpression.ContainsValueReferencesDelimiter(item.LdapFilter))
				{
					this.hasValueReferences = true;
				}
			}

			public bool HasValueReferences => this.hasValueReferences;
		}

		/// <summary>
		/// Audits specified criteria or criteria item for value references.
		/// </summary>
		/// <param name="instance"></param>
		public static bool HasValueReferences(this Criteria instance)
		{
			if (instance is null)
			{
				throw new ArgumentNullException(nameof(instance));
			}

			var visitor = new HasValueReferenceCriteriaVisitor();
			AcceptVisitor(instance, visitor);

			return visitor.HasValueReferences;
		}

		#endregion Value references

		/// <summary>
		/// Each pair's Value is a root compound item, and the roots are walked in enumeration
		/// order. Later roots are skipped once the visitor stops.
		/// </summary>
		internal static void AcceptVisitor(this Criteria criteria, CriteriaVisitor visitor)
		{
			foreach (var pair in criteria.AsEnumerable())
			{
				AcceptVisitor(pair.Value, visitor);
				if (!visitor.Continue)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Walks in pre-order: the compound item itself is visited first, nested compound items are
		/// handled recursively, and leaf items are visited directly. Continue is checked after each
		/// visit so that a stop takes effect at once.
		/// </summary>
		private static void AcceptVisitor(CompoundCriteriaItem item, CriteriaVisitor visitor)
		{
			item.AcceptVisitor(visitor);
			if (!visitor.Continue)
			{
				return;
			}

			foreach (var innerItem in item.Items)
			{
				if (innerItem is CompoundCriteriaItem subitem)
				{
					AcceptVisitor(subitem, visitor);
				}
				else
				{
					innerItem.AcceptVisitor(visitor);
				}

				if (!visitor.Continue)
				{
					break;
				}
			}
		}

		#region Additional extensions

		/// <summary>
		/// Adds criteria item which checks whether a property is equal to
		/// one of the specified GUIDs.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="property"></param>
		/// <param name="objectGuids"></param>
		public static CompoundCriteriaItem Add(
			this CompoundCriteriaItem item,
			string property,
			IEnumerable<Guid> objectGuids)
		{
			if (item is null)
			{
				throw new ArgumentNullException(nameof(item));
			}
			ExceptionHelper.ThrowIfNullOrEmpty(property, nameof(property));
			if (objectGuids is null)
			{
				throw new ArgumentNullException(nameof(objectGuids));
			}

			// "eq" combined with Or over the values matches when the property equals any of the
			// GUIDs. An empty sequence still adds an item, with no values.
			var simpleItem = new SimpleCriteriaItem()
				.SetProperty(property)
				.SetComparisonOperator("eq")
				.SetValueLogicalOperator(LogicalOperator.Or);

			foreach (var guid in objectGuids)
			{
				// Each GUID is stored as its 16-byte array, the binary form a directory keeps for
				// GUID attributes.
				simpleItem.AddValue(guid.ToByteArray());
			}

			item.Add(simpleItem);

			return item;
		}

		/// <summary>
		/// Adds criteria item which checks whether a property is equal to
		/// one of the specified SIDs.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="property"></param>
		/// <param name="objectSids"></param>
		public static CompoundCriteriaItem Add(
			this CompoundCriteriaItem item,
			string property,
			IEnumerable<Sid> objectSids)
		{
			if (item is null)
			{
				throw new ArgumentNullException(nameof(item));
			}
			ExceptionHelper.ThrowIfNullOrEmpty(property, nameof(property));
			if (objectSids is null)
			{
				throw new ArgumentNullException(nameof(objectSids));
			}

			var simpleItem = new SimpleCriteriaItem()
				.SetProperty(property)
				.SetComparisonOperator("eq")
				.SetValueLogicalOperator(LogicalOperator.Or);

			foreach (var sid in objectSids)
			{
				// Each SID is stored in its binary form, the same way GUIDs are stored in the
				// overload above.
				simpleItem.AddValue(sid.GetBinaryForm());
			}

			item.Add(simpleItem);

			return item;
		}

		/// <summary>
		/// Audits specified compound criteria item for value references.
		/// </summary>
		/// <param name="item"></param>
		public static bool HasValueReferences(this CompoundCriteriaItem item)
		{
			// Uses the same visitor as the Criteria overload but starts from a single compound
			// item and its subtree.
			var visitor = new HasValueReferenceCriteriaVisitor();
			AcceptVisitor(item, visitor);

			return visitor.HasValueReferences;
		}
		#endregion Additional extensions
	}
}
