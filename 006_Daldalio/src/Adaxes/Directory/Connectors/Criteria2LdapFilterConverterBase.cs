/*
 * Translates search criteria into an LDAP filter string. ToFilter walks the criteria by object
 * type and wraps each type's compound items in AND or OR groups. Each simple item goes to a filter
 * builder chosen by property name, then by attribute syntax, then by a default. The builders form
 * a class hierarchy whose virtual Add...Filter methods each append one balanced, parenthesised
 * clause to a shared StringBuilder, so appends must stay paired and in order. Derived converters
 * supply the object type filter, the property name mapping and advanced items, and several
 * builders query the directory through ConvertCriteriaContext to turn references into GUID or DN
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Daldalio.Adaxes.Directory.Connectors
{
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Adsi.Exceptions;
	using Daldalio.Adaxes.Adsi.Search;
	using Daldalio.Adaxes.Adsi.Utils;
	using Daldalio.Adaxes.Ldap;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Resources;
	using Daldalio.Adaxes.Directory.Criteria;
	using Daldalio.Adaxes.Directory.Schema;
	using Daldalio.Adaxes.Interop.Adsi.DataTypes;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

	/// <summary>
	/// Subclasses implement the three abstract hooks. Everything else writes into the StringBuilder
	/// passed down from ToFilter. An invalid item is reported by throwing the exception built by
	/// CreateInvalidCriteriaException, not by returning a status.
	/// </summary>
	internal abstract class Criteria2LdapFilterConverterBase
	{
		/// <summary>
		/// Built on the first AddSimpleItemFilter call through the virtual
		/// CreateSimpleItemFilterBuilderProvider. A derived override therefore runs after the
		/// derived constructor has finished, not from inside this base constructor. The provider is
		/// then reused for every conversion this instance performs.
		/// </summary>
		private readonly Lazy<SimpleItemFilterBuilderProvider> simpleItemFilterBuilderProvider;

		/// <summary>
		/// Describes which object types the current compound item applies to: either one named
		/// type, or every type except those named elsewhere in the same criteria. Builders receive
		/// it in AddFilter, and GetCriteria turns it back into a Criteria that selects the same set
		/// of types.
		/// </summary>
		protected abstract class ContextObjectTypeInfo
		{
			private sealed class SpecificObjectTypeInfo : ContextObjectTypeInfo
			{
				private readonly string specificObjectType;

				public SpecificObjectTypeInfo(string specificObjectType)
				{
					this.specificObjectType = specificObjectType;
				}

				/// <summary>
				/// The comparison ignores case, so "User" and "user" are the same type.
				/// </summary>
				public override bool ForType(string objectType)
				{
					return StringComparer.OrdinalIgnoreCase.Equals(objectType, this.specificObjectType);
				}

				public override bool IsForSingleType()
				{
					return true;
				}

				/// <summary>
				/// Selects just this type, with no condition on it (a null item).
				/// </summary>
				public override Criteria GetCriteria()
				{
					return new Criteria().AddType(this.specificObjectType, (CriteriaItem)null);
				}
			}

			private sealed class OtherObjectTypeInfo : ContextObjectTypeInfo
			{
				/// <summary>
				/// The lambda captures the source sequence and enumerates it only when Value is
				/// first read. It builds a case-insensitive set that later calls reuse.
				/// </summary>
				private readonly Lazy<HashSet<string>> exceptTypes;

				public OtherObjectTypeInfo(IEnumerable<string> exceptTypes)
				{
					this.exceptTypes = new Lazy<HashSet<string>>(() => new HashSet<string>(exceptTypes, StringComparer.OrdinalIgnoreCase));
				}

				/// <summary>
				/// True for any type not listed. With an empty exception list every type matches.
				/// </summary>
				public override bool ForType(string objectType)
				{
					return (!this.exceptTypes.Value.Contains(objectType));
				}

				public override bool IsForSingleType()
				{
					return false;
				}

				/// <summary>
				/// With no excluded types the result is empty criteria, which selects all types.
				/// Otherwise one "*" entry is built whose item requires adm-SearchAttrObjectType to
				/// differ from each excluded type. The And value operator makes all the
				/// inequalities hold at once, so excluding user and group gives "not user and not
				/// group".
				/// </summary>
				public override Criteria GetCriteria()
				{
					Criteria criteria = new Criteria();
					if (0 < this.exceptTypes.Value.Count)
					{
						SimpleCriteriaItem item = new SimpleCriteriaItem();
						item.Property = "adm-SearchAttrObjectType";
						item.Operator = "ne";
						item.ValueLogicalOperator = LogicalOperator.And;
						item.AddValues(this.exceptTypes.Value);
						criteria.AddType("*", item);
					}
					return criteria;
				}
			}

			public static ContextObjectTypeInfo CreateForType(string objectType)
			{
				return new SpecificObjectTypeInfo(objectType);
			}

			public static ContextObjectTypeInfo CreateForOther(IEnumerable<string> exceptTypes)
			{
				return new OtherObjectTypeInfo(exceptTypes);
			}

			protected ContextObjectTypeInfo()
			{
			}

			public abstract bool ForType(string objectType);

			public abstract bool IsForSingleType();

			public abstract Criteria GetCriteria();
		}

		/// <summary>
		/// Maps a simple criteria item to the builder that renders it. The dictionaries are exposed
		/// so that CreateSimpleItemFilterBuilderProvider can fill them with collection
		/// initialisers. Property keys compare without regard to case.
		/// </summary>
		protected class SimpleItemFilterBuilderProvider
		{
			private readonly SimpleItemFilterBuilder defaultBuilder;
			private readonly Dictionary<SyntaxType, SimpleItemFilterBuilder> syntaxSpecificBuilders;
			private readonly Dictionary<string, SimpleItemFilterBuilder> propertySpecificBuilders;

			public SimpleItemFilterBuilderProvider(SimpleItemFilterBuilder defaultBuilder)
			{
				this.defaultBuilder = defaultBuilder;
				this.syntaxSpecificBuilders = new Dictionary<SyntaxType, SimpleItemFilterBuilder>();
				this.propertySpecificBuilders = new Dictionary<string, SimpleItemFilterBuilder>(StringComparer.OrdinalIgnoreCase);
			}

			public SimpleItemFilterBuilder DefaultBuilder
			{
				get { return this.defaultBuilder; }
			}

			public Dictionary<SyntaxType, SimpleItemFilterBuilder> SyntaxSpecificBuilders
			{
				get { return this.syntaxSpecificBuilders; }
			}

			public Dictionary<string, SimpleItemFilterBuilder> PropertySpecificBuilders
			{
				get { return this.propertySpecificBuilders; }
			}

			/// <summary>
			/// Lookup order is the property name first, then the exact syntax of the attribute in
			/// the service schema, then that syntax's base syntax, then the default builder. So
			/// "anr" uses its own builder whatever its syntax, while a syntax with no entry of its
			/// own can fall back to the builder of its base syntax. An item without a property is
			/// rejected before any lookup.
			/// </summary>
			public SimpleItemFilterBuilder GetBuilder(SimpleCriteriaItem item)
			{
				if (string.IsNullOrEmpty(item.Property))
				{
					throw CreateInvalidCriteriaException();
				}
				SimpleItemFilterBuilder result;
				if (this.propertySpecificBuilders.TryGetValue(item.Property, out result))
				{
					return result;
				}
				Syntax syntax = ServiceDirectorySchemaProvider.Schema.GetAttributeSyntax(item.Property);
				if (this.syntaxSpecificBuilders.TryGetValue(syntax.Type, out result))
				{
					return result;
				}
				if (this.syntaxSpecificBuilders.TryGetValue(syntax.Type.GetBaseSyntax(), out result))
				{
					return result;
				}
				return this.defaultBuilder;
			}
		}

		/// <summary>
		/// Renders one simple item for the operators shared by all syntaxes: empty, eq, ne, lt, le,
		/// gt and ge. Subclasses catch extra operators in AddFilter, pass the rest to this version,
		/// and override the per-operator methods to change how each one is written. The property
		/// converter, when given, maps the criteria property name to the attribute name written
		/// into the filter.
		/// </summary>
		protected class SimpleItemFilterBuilder
		{
			private readonly Func<string, string> propertyConverter;

			public SimpleItemFilterBuilder(Func<string, string> propertyConverter)
			{
				this.propertyConverter = propertyConverter;
			}

			protected Func<string, string> PropertyConverter
			{
				get { return this.propertyConverter; }
			}

			/// <summary>
			/// Operators are compared with CriteriaOperators.Comparer and tried in a fixed order;
			/// the first match appends its clause and returns. Any other operator goes to
			/// AddUnknownOperatorFilter, which throws unless a subclass overrides it. This version
			/// does not use typeInfo; it is passed so that overrides can see which object types
			/// apply.
			/// </summary>
			public virtual void AddFilter(SimpleCriteriaItem item, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				StringComparer comparer = CriteriaOperators.Comparer;
				if (comparer.Equals(item.Operator, "empty"))
				{
					AddEmptyOperatorFilter(item, context, result);
					return;
				}
				if (comparer.Equals(item.Operator, "eq"))
				{
					AddEqualOperatorFilter(item, context, result);
					return;
				}
				if (comparer.Equals(item.Operator, "ne"))
				{
					AddNotEqualOperatorFilter(item, context, result);
					return;
				}
				if (comparer.Equals(item.Operator, "lt"))
				{
					AddLessOperatorFilter(item, context, result);
					return;
				}
				if (comparer.Equals(item.Operator, "le"))
				{
					AddLessOrEqualOperatorFilter(item, context, result);
					return;
				}
				if (comparer.Equals(item.Operator, "gt"))
				{
					AddGreaterOperatorFilter(item, context, result);
					return;
				}
				if (comparer.Equals(item.Operator, "ge"))
				{
					AddGreaterOrEqualOperatorFilter(item, context, result);
					return;
				}
				AddUnknownOperatorFilter(item, context, result);
			}

			protected virtual void AddUnknownOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				throw CreateInvalidCriteriaException(string.Format(CultureInfo.CurrentCulture, DirectoryStrings.OperatorNotSupportedTemplate, item.Operator));
			}

			/// <summary>
			/// Appends "(property operator value)", optionally wrapped in "(!...)". For example,
			/// property cn, operator "=", value "a*" and negation give "(!(cn=a*))". Only the
			/// property passes through the converter. The value is appended as given, so it must
			/// already be escaped for a filter.
			/// </summary>
			protected void AddPropertyOperatorValueFilter(string property, string operatorStr, string value, bool addNegation, StringBuilder result)
			{
				if (addNegation)
				{
					result.Append("(!");
				}
				result.Append("(");
				result.Append(GetPropertySafe(property));
				result.Append(operatorStr);
				result.Append(value);
				result.Append(")");
				if (addNegation)
				{
					result.Append(")");
				}
			}

			/// <summary>
			/// With no converter the criteria name is used unchanged as the attribute name.
			/// </summary>
			protected string GetPropertySafe(string property)
			{
				if (this.propertyConverter != null)
				{
					return this.propertyConverter(property);
				}
				return property;
			}

			/// <summary>
			/// Writes one clause per value of the item. One value gives a bare clause. Several
			/// values are grouped under the item's value logical operator, with the negation
			/// applied to each clause rather than to the group. For values a and b, Or, and
			/// negation, the result is "(|(!(p=a))(!(p=b)))". An item with no values is invalid.
			/// </summary>
			protected void AddOperatorFilterCore(SimpleCriteriaItem item, string operatorStr, Func<string, string> valueConverter, bool addNegation, ConvertCriteriaContext context, StringBuilder result)
			{
				IList<string> values = GetItemValues(item, valueConverter, context);
				if (values.Count == 0)
				{
					throw CreateInvalidCriteriaException();
				}
				if (values.Count == 1)
				{
					AddPropertyOperatorValueFilter(item.Property, operatorStr, values[0], addNegation, result);
					return;
				}
				result.Append("(" + FormatLogicalOperator(item.ValueLogicalOperator));
				foreach (string value in values)
				{
					AddPropertyOperatorValueFilter(item.Property, operatorStr, value, addNegation, result);
				}
				result.Append(")");
			}

			/// <summary>
			/// Escapes the value through the attribute syntax. The operator and the context are
			/// ignored here, but overrides use them to vary the output per operator or per time
			/// zone.
			/// </summary>
			protected virtual string ToFilterValue(object value, Syntax syntax, string operatorArg, ConvertCriteriaContext context)
			{
				return syntax.ToLdapFilter(value, EscapeLdapFilterOptions.None);
			}

			/// <summary>
			/// Joins prebuilt clause strings the same way AddOperatorFilterCore joins values. One
			/// part stands alone; several are wrapped in the given operator, and negation wraps
			/// each part separately. Zero parts are rejected.
			/// </summary>
			protected static void AddFilters(IList<string> parts, bool addNegation, LogicalOperator logicalOperator, StringBuilder result)
			{
				if (parts.Count == 0)
				{
					throw CreateInvalidCriteriaException();
				}
				if (parts.Count == 1)
				{
					if (addNegation)
					{
						result.Append("(!");
					}
					result.Append(parts[0]);
					if (addNegation)
					{
						result.Append(")");
					}
					return;
				}
				result.Append("(" + FormatLogicalOperator(logicalOperator));
				foreach (string part in parts)
				{
					if (addNegation)
					{
						result.Append("(!");
					}
					result.Append(part);
					if (addNegation)
					{
						result.Append(")");
					}
				}
				result.Append(")");
			}

			/// <summary>
			/// The single value must be a Boolean. True means the attribute must be empty and gives
			/// "(!(p=*))"; false means it must have a value and gives "(p=*)". Anything else,
			/// including several values, is invalid.
			/// </summary>
			private void AddEmptyOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				bool addNegation;
				if (!item.TryGetSingleValue(ServiceContext.Instance, false, out addNegation))
				{
					throw CreateInvalidCriteriaException();
				}
				AddEmptyOperatorFilter(item.Property, addNegation, context, result);
			}

			protected virtual void AddEmptyOperatorFilter(string property, bool isEmpty, ConvertCriteriaContext context, StringBuilder result)
			{
				AddPropertyOperatorValueFilter(property, "=", "*", isEmpty, result);
			}

			protected virtual void AddEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				AddOperatorFilterCore(item, "=", null, false, context, result);
			}

			/// <summary>
			/// Written as an OR of "attribute absent" and the negated equality clauses. For value v
			/// this is "(|(!(p=*))(!(p=v)))". With several values the inner clauses are grouped by
			/// the item's value operator inside that OR.
			/// </summary>
			protected virtual void AddNotEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				result.Append("(|");
				AddPropertyOperatorValueFilter(item.Property, "=", "*", true, result);
				AddOperatorFilterCore(item, "=", null, true, context, result);
				result.Append(")");
			}

			protected virtual void AddLessOrEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				AddOperatorFilterCore(item, "<=", null, false, context, result);
			}

			/// <summary>
			/// LDAP filters offer only &gt;= and &lt;= for ordering, so strictly-less is written as
			/// "not greater-or-equal" ANDed with a presence test. For value 5 this gives
			/// "(&amp;(!(p&gt;=5))(p=*))". The presence part stops objects that lack the attribute
			/// from matching through the negation.
			/// </summary>
			protected virtual void AddLessOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				result.Append("(&");
				AddOperatorFilterCore(item, ">=", null, true, context, result);
				result.Append(FilterBuilder.CreateAttributeHasValueFilter(this.GetPropertySafe(item.Property)));
				result.Append(")");
			}

			protected virtual void AddGreaterOrEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				AddOperatorFilterCore(item, ">=", null, false, context, result);
			}

			/// <summary>
			/// Mirror of the less-than case, giving "(&amp;(!(p&lt;=v))(p=*))".
			/// </summary>
			protected virtual void AddGreaterOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				result.Append("(&");
				AddOperatorFilterCore(item, "<=", null, true, context, result);
				result.Append(FilterBuilder.CreateAttributeHasValueFilter(this.GetPropertySafe(item.Property)));
				result.Append(")");
			}

			/// <summary>
			/// Without negation the filter matches nothing; with negation it matches every object,
			/// because every LDAP entry has an objectClass.
			/// </summary>
			protected static void AddNoObjectFilter(bool addNegation, StringBuilder result)
			{
				if (addNegation)
				{
					result.Append("(objectClass=*)");
					return;
				}
				result.Append("(!(objectClass=*))");
			}

			/// <summary>
			/// Reads the item's values, escapes each one with the attribute syntax through the
			/// virtual ToFilterValue, then applies the optional converter. The converter runs after
			/// escaping, so wildcards it adds, such as the trailing "*" of startsWith, stay
			/// unescaped. Any failure, whether reading values, looking up the schema or converting,
			/// is rethrown as an invalid-criteria error with the original as the inner exception.
			/// </summary>
			protected IList<string> GetItemValues(SimpleCriteriaItem item, Func<string, string> valueConvert, ConvertCriteriaContext context)
			{
				try
				{
					object[] values = item.GetValuesSafe(ServiceContext.Instance, false);
					Syntax syntax = ServiceDirectorySchemaProvider.Schema.GetAttributeSyntax(item.Property);
					List<string> result = new List<string>(values.Length);
					for (int i = 0; i < values.Length; i++)
					{
						string value = (ToFilterValue(values[i], syntax, item.Operator, context));
						if (valueConvert != null)
						{
							value = valueConvert(value);
						}
						result.Add(value);
					}
					return result;
				}
				catch (Exception ex)
				{
					throw CreateInvalidCriteriaException(innerException: ex);
				}
			}
		}

		/// <summary>
		/// Adds the substring operators for string attributes. Each positive form puts wildcards
		/// around the escaped value. Each negative form, like ne, also matches objects where the
		/// attribute is absent: notContains "x" becomes "(|(!(p=*))(!(p=*x*)))".
		/// </summary>
		protected class StringPropertyItemFilterBuilder : SimpleItemFilterBuilder
		{
			public StringPropertyItemFilterBuilder(Func<string, string> propertyConverter)
				: base(propertyConverter)
			{
			}

			public override void AddFilter(SimpleCriteriaItem item, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				StringComparer comparer = CriteriaOperators.Comparer;
				if (comparer.Equals("startsWith", item.Operator))
				{
					AddStartsWithOperatorFilter(item, context, result);
					return;
				}
				if (comparer.Equals("notStartsWith", item.Operator))
				{
					AddNotStartsWithOperatorFilter(item, context, result);
					return;
				}
				if (comparer.Equals("endsWith", item.Operator))
				{
					AddEndsWithOperatorFilter(item, context, result);
					return;
				}
				if (comparer.Equals("notEndsWith", item.Operator))
				{
					AddNotEndsWithOperatorFilter(item, context, result);
					return;
				}
				if (comparer.Equals("contains", item.Operator))
				{
					AddContainsOperatorFilter(item, context, result);
					return;
				}
				if (comparer.Equals("notContains", item.Operator))
				{
					AddNotContainsOperatorFilter(item, context, result);
					return;
				}
				base.AddFilter(item, typeInfo, context, result);
			}

			/// <summary>
			/// eq and ne pass SkipAsterisk to the syntax escaper, while every other operator passes
			/// None. Equality values are therefore escaped differently from the values that the
			/// substring operators then wrap in their own asterisks.
			/// </summary>
			protected override string ToFilterValue(object value, Syntax syntax, string operatorArg, ConvertCriteriaContext context)
			{
				bool equalOrNotEqual = CriteriaOperators.Comparer.Equals(operatorArg, "eq")
					|| CriteriaOperators.Comparer.Equals(operatorArg, "ne");
				return syntax.ToLdapFilter(value, equalOrNotEqual ? EscapeLdapFilterOptions.SkipAsterisk : EscapeLdapFilterOptions.None);
			}

			/// <summary>
			/// startsWith "ab" gives "(p=ab*)". Several values are combined by the item's value
			/// operator.
			/// </summary>
			protected virtual void AddStartsWithOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				this.AddOperatorFilterCore(item, "=", (string value) => value + "*", false, context, result);
			}

			protected virtual void AddNotStartsWithOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				result.Append("(|");
				this.AddPropertyOperatorValueFilter(item.Property, "=", "*", true, result);
				this.AddOperatorFilterCore(item, "=", (string value) => value + "*", true, context, result);
				result.Append(")");
			}

			protected virtual void AddEndsWithOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				this.AddOperatorFilterCore(item, "=", (string value) => "*" + value, false, context, result);
			}

			protected virtual void AddNotEndsWithOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				result.Append("(|");
				this.AddPropertyOperatorValueFilter(item.Property, "=", "*", true, result);
				this.AddOperatorFilterCore(item, "=", (string value) => "*" + value, true, context, result);
				result.Append(")");
			}

			protected virtual void AddContainsOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				this.AddOperatorFilterCore(item, "=", (string value) => "*" + value + "*", false, context, result);
			}

			protected virtual void AddNotContainsOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				result.Append("(|");
				this.AddPropertyOperatorValueFilter(item.Property, "=", "*", true, result);
				this.AddOperatorFilterCore(item, "=", (string value) => "*" + value + "*", true, context, result);
				result.Append(")");
			}
		}

		/// <summary>
		/// Special timestamp meanings recognised in Timestamp criteria values. NeverOrUnspecified
		/// arises only when both of the other two are given together.
		/// </summary>
		protected enum TimestampSpecialValue
		{
			Unspecified,
			Never,
			NeverOrUnspecified
		};

		/// <summary>
		/// Handles DateTime attributes and adds relative, day-based operators. Values are converted
		/// to UTC and written through Transform.ToGeneralizedTime. lt and gt are treated as le and
		/// ge.
		/// </summary>
		protected class DateTimePropertyFilterBuilder : SimpleItemFilterBuilder
		{
			public DateTimePropertyFilterBuilder(Func<string, string> propertyConverter)
				: base(propertyConverter)
			{
			}

			public override void AddFilter(SimpleCriteriaItem item, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				if (CriteriaOperators.Comparer.Equals(item.Operator, "willOccurInMoreThan"))
				{
					this.AddWillOccurInMoreThanFilter(item, context, result);
					return;
				}
				if (CriteriaOperators.Comparer.Equals(item.Operator, "willOccurIn"))
				{
					this.AddWillOccurInExactly(item, context, result);
					return;
				}
				if (CriteriaOperators.Comparer.Equals(item.Operator, "willOccurInLessThan"))
				{
					this.AddWillOccurInLessThanFilter(item, context, result);
					return;
				}
				if (CriteriaOperators.Comparer.Equals(item.Operator, "occurredLessThan"))
				{
					this.AddOccurredLessThanFilter(item, context, result);
					return;
				}
				if (CriteriaOperators.Comparer.Equals(item.Operator, "occurredAgo"))
				{
					this.AddOccurredAgoExactly(item, context, result);
					return;
				}
				if (CriteriaOperators.Comparer.Equals(item.Operator, "occurredMoreThan"))
				{
					this.AddOccurredMoreThanFilter(item, context, result);
					return;
				}
				base.AddFilter(item, typeInfo, context, result);
			}

			/// <summary>
			/// Strict less-than is rendered as less-or-equal, so a value equal to the bound also
			/// matches. The call is virtual, so the Timestamp subclass's le override applies here
			/// too.
			/// </summary>
			protected override void AddLessOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				this.AddLessOrEqualOperatorFilter(item, context, result);
			}

			protected override void AddGreaterOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				this.AddGreaterOrEqualOperatorFilter(item, context, result);
			}

			/// <summary>
			/// Only DateTime values take the time-zone path; any other value falls back to the
			/// syntax escaper.
			/// </summary>
			protected override string ToFilterValue(object value, Syntax syntax, string operatorArg, ConvertCriteriaContext context)
			{
				if (value is DateTime valueDateTime)
				{
					return ToFilterValue(valueDateTime, context);
				}
				return base.ToFilterValue(value, syntax, operatorArg, context);
			}

			/// <summary>
			/// A value whose Kind is not Utc is taken to be in the context's time zone and
			/// converted to UTC before formatting. The same criteria can therefore give different
			/// filters for different context zones.
			/// </summary>
			protected virtual string ToFilterValue(DateTime value, ConvertCriteriaContext context)
			{
				if (value.Kind != DateTimeKind.Utc)
				{
					value = TimeZoneInfo.ConvertTimeToUtc(value, context.TimeZone);
				}
				return Transform.ToGeneralizedTime(value);
			}

			/// <summary>
			/// Matches times at or after now plus N days. With N = 0 this is every time from now
			/// on.
			/// </summary>
			protected virtual void AddWillOccurInMoreThanFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				int dayCount = GetDayCount(item);
				DateTime valueUtc = context.GetNowUtc().AddDays(dayCount);
				string filterValue = ToFilterValue(valueUtc, context);
				this.AddPropertyOperatorValueFilter(item.Property, ">=", filterValue, false, result);
			}

			/// <summary>
			/// Matches the whole local day N days ahead. Now plus N days is converted to the
			/// context zone, cut back to local midnight and converted back to UTC; the range then
			/// runs one day further, with both ends inclusive. Example: at 23:30 UTC in a UTC+2
			/// zone with N = 0, local time is already 01:30 of the next day. The range therefore
			/// starts at that local midnight, 22:00 UTC, and ends at 22:00 UTC a day later.
			/// </summary>
			protected virtual void AddWillOccurInExactly(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				int dayCount = GetDayCount(item);
				DateTime valueLocal = TimeZoneInfo.ConvertTimeFromUtc(context.GetNowUtc().AddDays(dayCount), context.TimeZone);
				DateTime valueMinUtc = TimeZoneInfo.ConvertTimeToUtc(valueLocal.Date, context.TimeZone);
				DateTime valueMaxUtc = valueMinUtc.AddDays(1);
				this.AddDateRangeFilter(item.Property, valueMinUtc, valueMaxUtc, context, result);
			}

			/// <summary>
			/// Range from now up to now plus N days, inclusive. N = 0 gives a range of a single
			/// instant.
			/// </summary>
			protected virtual void AddWillOccurInLessThanFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				DateTime minValueUtc = context.GetNowUtc();
				int dayCount = GetDayCount(item);
				DateTime maxValueUtc = minValueUtc.AddDays(dayCount);
				this.AddDateRangeFilter(item.Property, minValueUtc, maxValueUtc, context, result);
			}

			/// <summary>
			/// Range from N days before now up to now.
			/// </summary>
			protected virtual void AddOccurredLessThanFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				DateTime maxValueUtc = context.GetNowUtc();
				int dayCount = GetDayCount(item);
				DateTime minValueUtc = maxValueUtc.AddDays(-dayCount);
				this.AddDateRangeFilter(item.Property, minValueUtc, maxValueUtc, context, result);
			}

			/// <summary>
			/// Same local-day computation as AddWillOccurInExactly, but N days in the past.
			/// </summary>
			protected virtual void AddOccurredAgoExactly(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				int dayCount = GetDayCount(item);
				DateTime valueLocal = TimeZoneInfo.ConvertTimeFromUtc(context.GetNowUtc().AddDays(-dayCount), context.TimeZone);
				DateTime valueMinUtc = TimeZoneInfo.ConvertTimeToUtc(valueLocal.Date, context.TimeZone);
				DateTime valueMaxUtc = valueMinUtc.AddDays(1);
				this.AddDateRangeFilter(item.Property, valueMinUtc, valueMaxUtc, context, result);
			}

			/// <summary>
			/// Matches times at or before now minus N days.
			/// </summary>
			protected virtual void AddOccurredMoreThanFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				int dayCount = GetDayCount(item);
				DateTime valueUtc = context.GetNowUtc().AddDays(-dayCount);
				string filterValue = ToFilterValue(valueUtc, context);
				this.AddPropertyOperatorValueFilter(item.Property, "<=", filterValue, false, result);
			}

			/// <summary>
			/// Both bounds go through the DateTime ToFilterValue overload, so a subclass's format,
			/// such as file times, also applies to ranges. The result has the form
			/// "(&amp;(p&gt;=min)(p&lt;=max))".
			/// </summary>
			private void AddDateRangeFilter(string property, DateTime minValue, DateTime maxValue, ConvertCriteriaContext context, StringBuilder result)
			{
				string filterMinValue = ToFilterValue(minValue, context);
				string filterMaxValue = ToFilterValue(maxValue, context);
				result.Append("(&");
				AddPropertyOperatorValueFilter(property, ">=", filterMinValue, false, result);
				AddPropertyOperatorValueFilter(property, "<=", filterMaxValue, false, result);
				result.Append(")");
			}

			/// <summary>
			/// The day count must be a single integer of zero or more. Negative counts, a missing
			/// value or extra values are invalid.
			/// </summary>
			private static int GetDayCount(SimpleCriteriaItem item)
			{
				int dayCount;
				if (!item.TryGetSingleValue(ServiceContext.Instance, false, out dayCount))
				{
					throw CreateInvalidCriteriaException();
				}
				if (dayCount < 0)
				{
					throw CreateInvalidCriteriaException();
				}
				return dayCount;
			}
		}

		/// <summary>
		/// Handles large-integer timestamp attributes. The filters written by
		/// AddIsUnspecifiedFilter and AddIsNeverFilter use 0 for Unspecified and long.MaxValue for
		/// Never. eq and ne check for those special values first, and the range operators exclude
		/// whichever special value would otherwise fall inside the range.
		/// </summary>
		protected class TimestampPropertyFilterBuilder : DateTimePropertyFilterBuilder
		{
			public TimestampPropertyFilterBuilder(Func<string, string> propertyConverter)
				: base(propertyConverter)
			{
			}

			/// <summary>
			/// Writes the UTC time as the integer that DateTime.ToFileTime returns, formatted with
			/// invariant-culture digits.
			/// </summary>
			protected override string ToFilterValue(DateTime value, ConvertCriteriaContext context)
			{
				if (value.Kind != DateTimeKind.Utc)
				{
					value = TimeZoneInfo.ConvertTimeToUtc(value, context.TimeZone);
				}
				return value.ToFileTime().ToString(CultureInfo.InvariantCulture);
			}

			/// <summary>
			/// A subclass may write the whole clause in AddIsSpecialValueFilter. If that returns
			/// false, the switch writes the default form; for example, NeverOrUnspecified becomes
			/// an OR of the zero and long.MaxValue equality clauses. Items whose values are not
			/// special fall through to ordinary equality.
			/// </summary>
			protected override void AddEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				TimestampSpecialValue specialValue;
				if (TryGetSpecialValue(item, out specialValue))
				{
					if (AddIsSpecialValueFilter(item.Property, specialValue, result))
					{
						return;
					}
					switch (specialValue)
					{
						case TimestampSpecialValue.Unspecified:
							{
								this.AddIsUnspecifiedFilter(item.Property, result);
								return;
							}
						case TimestampSpecialValue.Never:
							{
								this.AddIsNeverFilter(item.Property, result);
								return;
							}
						case TimestampSpecialValue.NeverOrUnspecified:
							{
								result.Append("(|");
								this.AddIsUnspecifiedFilter(item.Property, result);
								this.AddIsNeverFilter(item.Property, result);
								result.Append(")");
								return;
							}
					}
				}
				base.AddEqualOperatorFilter(item, context, result);
			}

			/// <summary>
			/// Negated counterpart of the equality case. NeverOrUnspecified here requires the value
			/// to be neither zero nor long.MaxValue.
			/// </summary>
			protected override void AddNotEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				TimestampSpecialValue specialValue;
				if (TryGetSpecialValue(item, out specialValue))
				{
					if (AddIsNotSpecialValueFilter(item.Property, specialValue, result))
					{
						return;
					}
					switch (specialValue)
					{
						case TimestampSpecialValue.Unspecified:
							{
								this.AddIsNotUnspecifiedFilter(item.Property, result);
								return;
							}
						case TimestampSpecialValue.Never:
							{
								this.AddIsNotNeverFilter(item.Property, result);
								return;
							}
						case TimestampSpecialValue.NeverOrUnspecified:
							{
								result.Append("(&");
								this.AddIsNotUnspecifiedFilter(item.Property, result);
								this.AddIsNotNeverFilter(item.Property, result);
								result.Append(")");
								return;
							}
					}
				}
				base.AddNotEqualOperatorFilter(item, context, result);
			}

			/// <summary>
			/// Zero lies below any real time, so le on its own would also match Unspecified. The
			/// added clause removes it, giving the shape "(&amp;(p&lt;=v)(!(p=0)))".
			/// </summary>
			protected override void AddLessOrEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				result.Append("(&");
				base.AddLessOrEqualOperatorFilter(item, context, result);
				AddIsNotUnspecifiedFilter(item.Property, result);
				result.Append(")");
			}

			/// <summary>
			/// long.MaxValue lies above any real time, so ge excludes the Never value.
			/// </summary>
			protected override void AddGreaterOrEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				result.Append("(&");
				base.AddGreaterOrEqualOperatorFilter(item, context, result);
				AddIsNotNeverFilter(item.Property, result);
				result.Append(")");
			}

			/// <summary>
			/// Same reason as ge: a test for a far-future time would otherwise match Never.
			/// </summary>
			protected override void AddWillOccurInMoreThanFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				result.Append("(&");
				base.AddWillOccurInMoreThanFilter(item, context, result);
				AddIsNotNeverFilter(item.Property, result);
				result.Append(")");
			}

			/// <summary>
			/// Same reason as le: a test for a far-past time would otherwise match Unspecified.
			/// </summary>
			protected override void AddOccurredMoreThanFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				result.Append("(&");
				base.AddOccurredMoreThanFilter(item, context, result);
				AddIsNotUnspecifiedFilter(item.Property, result);
				result.Append(")");
			}

			/// <summary>
			/// Hook for subclasses that write special-value filters their own way. It should return
			/// true once it has appended the clause.
			/// </summary>
			protected virtual bool AddIsSpecialValueFilter(string property, TimestampSpecialValue specialValue, StringBuilder result)
			{
				return false;
			}

			protected virtual bool AddIsNotSpecialValueFilter(string property, TimestampSpecialValue specialValue, StringBuilder result)
			{
				return false;
			}

			/// <summary>
			/// The property goes through the converter here because FilterBuilder.Create writes the
			/// whole clause directly.
			/// </summary>
			protected virtual void AddIsUnspecifiedFilter(string property, StringBuilder result)
			{
				result.Append(FilterBuilder.Create(GetPropertySafe(property), 0L.ToString(CultureInfo.InvariantCulture)));
			}

			protected void AddIsNotUnspecifiedFilter(string property, StringBuilder result)
			{
				result.Append("(!");
				this.AddIsUnspecifiedFilter(property, result);
				result.Append(")");
			}

			protected virtual void AddIsNeverFilter(string property, StringBuilder result)
			{
				result.Append(FilterBuilder.Create(GetPropertySafe(property), long.MaxValue.ToString(CultureInfo.InvariantCulture)));
			}

			protected void AddIsNotNeverFilter(string property, StringBuilder result)
			{
				result.Append("(!");
				this.AddIsNeverFilter(property, result);
				result.Append(")");
			}

			/// <summary>
			/// Recognises a single Never or Unspecified large-integer value, or exactly two values
			/// that are Never and Unspecified in either order. Any other count, a value that is not
			/// IADsLargeInteger, or an exception while reading the values returns false, so
			/// ordinary handling takes over. The out value is meaningful only when the method
			/// returns true.
			/// </summary>
			private static bool TryGetSpecialValue(SimpleCriteriaItem item, out TimestampSpecialValue result)
			{
				result = TimestampSpecialValue.Unspecified;
				try
				{
					object[] values = item.GetValuesSafe(ServiceContext.Instance, false);
					if (values.Length == 1)
					{
						IADsLargeInteger value0 = values[0] as IADsLargeInteger;
						if (value0 == null)
						{
							return false;
						}
						if (AdsLargeInteger.IsNever(value0))
						{
							result = TimestampSpecialValue.Never;
							return true;
						}
						if (AdsLargeInteger.IsUnspecified(value0))
						{
							result = TimestampSpecialValue.Unspecified;
							return true;
						}
					}
					else if (values.Length == 2)
					{
						IADsLargeInteger value0 = values[0] as IADsLargeInteger;
						IADsLargeInteger value1 = values[1] as IADsLargeInteger;
						if (value0 == null || value1 == null)
						{
							return false;
						}
						if ((AdsLargeInteger.IsNever(value0) && AdsLargeInteger.IsUnspecified(value1)) || AdsLargeInteger.IsNever(value1) && AdsLargeInteger.IsUnspecified(value0))
						{
							result = TimestampSpecialValue.NeverOrUnspecified;
							return true;
						}
					}
					return false;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Base for properties that are true or false rather than stored values. eq true and ne
		/// false both produce the true filter; eq false and ne true produce the false filter, which
		/// by default is the negated true filter. Other operators, and values that are not a single
		/// Boolean, are rejected.
		/// </summary>
		protected abstract class BoolVirtualPropertyFilterBuilder : SimpleItemFilterBuilder
		{
			protected BoolVirtualPropertyFilterBuilder(Func<string, string> propertyConverter)
				: base(propertyConverter)
			{
			}

			public override void AddFilter(SimpleCriteriaItem item, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				StringComparer comparer = CriteriaOperators.Comparer;
				if (comparer.Equals(item.Operator, "eq")
					|| comparer.Equals(item.Operator, "ne"))
				{
					bool isTrue;
					if (!item.TryGetSingleValue(ServiceContext.Instance, false, out isTrue))
					{
						throw CreateInvalidCriteriaException();
					}
					if (comparer.Equals(item.Operator, "ne"))
					{
						isTrue = !isTrue;
					}
					if (isTrue)
					{
						AddTrueValueFilter(context, result);
					}
					else
					{
						AddFalseValueFilter(context, result);
					}
					return;
				}
				throw CreateInvalidCriteriaException(string.Format(CultureInfo.CurrentCulture, DirectoryStrings.OperatorNotSupportedTemplate, item.Operator));
			}

			protected abstract void AddTrueValueFilter(ConvertCriteriaContext context, StringBuilder result);

			protected virtual void AddFalseValueFilter(ConvertCriteriaContext context, StringBuilder result)
			{
				result.Append("(!");
				this.AddTrueValueFilter(context, result);
				result.Append(")");
			}
		}

		/// <summary>
		/// The true and false filters are fixed strings supplied by the creator and appended
		/// exactly as given.
		/// </summary>
		protected class DummyBoolPropertyFilterBuilder : BoolVirtualPropertyFilterBuilder
		{
			private readonly string trueValueFilter;
			private readonly string falseValueFilter;

			public DummyBoolPropertyFilterBuilder(string trueValueFilter, string falseValueFilter)
				: base(null)
			{
				this.trueValueFilter = trueValueFilter;
				this.falseValueFilter = falseValueFilter;
			}

			protected override void AddTrueValueFilter(ConvertCriteriaContext context, StringBuilder result)
			{
				result.Append(this.trueValueFilter);
			}

			protected override void AddFalseValueFilter(ConvertCriteriaContext context, StringBuilder result)
			{
				result.Append(this.falseValueFilter);
			}
		}

		/// <summary>
		/// Tests one bit of an integer attribute through FilterBuilder.CreateBitOrMatch. With
		/// invertValue the meanings swap, so true selects objects where the bit is clear. The
		/// attribute name is used as given, without the property converter.
		/// </summary>
		protected class BitPropertyFilterBuilder : BoolVirtualPropertyFilterBuilder
		{
			private readonly string property;
			private readonly int flag;
			private readonly bool invertValue;

			public BitPropertyFilterBuilder(string property, int flag, bool invertValue)
				: base(null)
			{
				this.property = property;
				this.flag = flag;
				this.invertValue = invertValue;
			}

			protected override void AddTrueValueFilter(ConvertCriteriaContext context, StringBuilder result)
			{
				if (this.invertValue)
				{
					AddFalseValueFilterCore(result);
				}
				else
				{
					AddTrueValueFilterCore(result);
				}
			}

			protected override void AddFalseValueFilter(ConvertCriteriaContext context, StringBuilder result)
			{
				if (this.invertValue)
				{
					AddTrueValueFilterCore(result);
				}
				else
				{
					AddFalseValueFilterCore(result);
				}
			}

			public string Property
			{
				get { return this.property; }
			}

			public int Flag
			{
				get { return this.flag; }
			}

			protected virtual void AddTrueValueFilterCore(StringBuilder result)
			{
				string filter = FilterBuilder.CreateBitOrMatch(this.property, this.flag);
				result.Append(filter);
			}

			/// <summary>
			/// "Bit clear" means the attribute is present and the bit match fails. Objects without
			/// the attribute therefore match neither the true filter nor the false filter.
			/// </summary>
			protected virtual void AddFalseValueFilterCore(StringBuilder result)
			{
				result.Append("(&");
				result.Append("(!");
				AddTrueValueFilterCore(result);
				result.Append(")");
				result.Append(FilterBuilder.CreateAttributeHasValueFilter(this.property));
				result.Append(")");
			}
		}

		/// <summary>
		/// Fixed to userAccountControl with no inversion, so true means the given flag is set.
		/// </summary>
		protected class UserAccountControlFilterBuilder : BitPropertyFilterBuilder
		{
			public UserAccountControlFilterBuilder(ADS_USER_FLAG_ENUM flag)
				: base("userAccountControl", (int)flag, false)
			{
			}
		}

		/// <summary>
		/// Base for enumeration-like string properties whose filters come from GetValueFilter. Only
		/// eq and ne are supported.
		/// </summary>
		protected abstract class StringEnumVirtualPropertyFilterBuilder : SimpleItemFilterBuilder
		{
			protected StringEnumVirtualPropertyFilterBuilder()
				: base(null)
			{
			}

			public override void AddFilter(SimpleCriteriaItem item, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				StringComparer comparer = CriteriaOperators.Comparer;
				if (comparer.Equals(item.Operator, "eq"))
				{
					object[] values = item.GetValuesSafe(ServiceContext.Instance, false);
					this.AddFilter(values, item.ValueLogicalOperator, false, context, result);
					return;
				}
				if (comparer.Equals(item.Operator, "ne"))
				{
					object[] values = item.GetValuesSafe(ServiceContext.Instance, false);
					this.AddFilter(values, item.ValueLogicalOperator, true, context, result);
					return;
				}
				throw CreateInvalidCriteriaException(string.Format(CultureInfo.CurrentCulture, DirectoryStrings.OperatorNotSupportedTemplate, item.Operator));
			}

			/// <summary>
			/// Returns the clause for one value with any negation already applied, or null if the
			/// value is not a known member.
			/// </summary>
			protected abstract string GetValueFilter(string value, bool addNegation, ConvertCriteriaContext context);

			/// <summary>
			/// Negation is handled inside GetValueFilter, so AddFilters is told not to negate
			/// again. The parts are joined by the item's value operator as given, even for ne.
			/// Non-string values, unknown values and an empty value list are all rejected.
			/// </summary>
			private void AddFilter(object[] values, LogicalOperator logicalOperator, bool addNegation, ConvertCriteriaContext context, StringBuilder result)
			{
				List<string> parts = new List<string>(values.Length);
				foreach (object value in values)
				{
					string valueStr = value as string;
					if (valueStr == null)
					{
						throw CreateInvalidCriteriaException(string.Format(CultureInfo.CurrentCulture, DirectoryStrings.ValueNotSupportedTemplate, value));
					}
					string valueFilter = this.GetValueFilter(valueStr, addNegation, context);
					if (valueFilter == null)
					{
						throw CreateInvalidCriteriaException(string.Format(CultureInfo.CurrentCulture, DirectoryStrings.ValueNotSupportedTemplate, valueStr));
					}
					parts.Add(valueFilter);
				}
				AddFilters(parts, false, logicalOperator, result);
			}
		}

		/// <summary>
		/// Maps mailbox type names to bit masks tested against msExchRecipientTypeDetails with a
		/// bit-OR match, so an object matches when it has any bit of its name's mask. Names are
		/// compared without regard to case.
		/// </summary>
		protected class MailboxTypeFilterBuilder : StringEnumVirtualPropertyFilterBuilder
		{
			private const long localMailboxes = 8384321445951L;

			private const long remoteMailboxes = 9133247954944L;

			private const long allMailboxes = 17517569400895L;

			/// <summary>
			/// The composite names remote, local and any map to the constant masks above; the other
			/// names map to their own masks.
			/// </summary>
			private static readonly Dictionary<string, long> mailboxTypes = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase)
			{
				{ "user", 2147483657L },
				{ "shared", 34359738372L },
				{ "remote user", 2147483648L },
				{ "remote shared", 34359738368L },
				{ "local user", 1L },
				{ "local shared", 4L },
				{ "remote", remoteMailboxes },
				{ "local", localMailboxes },
				{ "any", allMailboxes }
			};

			/// <summary>
			/// A negated known type matches objects without the attribute or with none of the mask
			/// bits. "none" is handled separately and reverses that logic. Without negation it
			/// matches objects lacking the attribute or having none of the allMailboxes bits; with
			/// negation it is the plain allMailboxes bit match. Unknown names return null, which
			/// the caller reports as an error.
			/// </summary>
			protected override string GetValueFilter(string value, bool addNegation, ConvertCriteriaContext context)
			{
				long flags;
				if (mailboxTypes.TryGetValue(value, out flags))
				{
					string result = FilterBuilder.CreateBitOrMatch("msExchRecipientTypeDetails", flags);
					if (addNegation)
					{
						result = "(|" + FilterBuilder.CreateAttributeDoesNotHaveValueFilter("msExchRecipientTypeDetails") + "(!" + result + "))";
					}
					return result;
				}
				if (StringComparer.OrdinalIgnoreCase.Equals(value, "none"))
				{
					string result = FilterBuilder.CreateBitOrMatch("msExchRecipientTypeDetails", allMailboxes);
					if (addNegation)
					{
						return result;
					}
					StringBuilder noneFilter = new StringBuilder();
					noneFilter.Append("(|");
					noneFilter.Append(FilterBuilder.CreateAttributeDoesNotHaveValueFilter("msExchRecipientTypeDetails"));
					noneFilter.Append("(!");
					noneFilter.Append(FilterBuilder.CreateBitOrMatch("msExchRecipientTypeDetails", allMailboxes));
					noneFilter.Append("))");
					return noneFilter.ToString();
				}
				return null;
			}
		}

		/// <summary>
		/// Supports only eq and ne, with the values "assigned" and "rule-based". The rule-based set
		/// comes from a directory query, not from an attribute of the object being filtered.
		/// </summary>
		protected class MembershipTypeFilterBuilder : SimpleItemFilterBuilder
		{
			[Flags]
			private enum MembershipTypes
			{
				None = 0,
				Assigned = 1,
				RuleBased = 2
			}

			private readonly string objectGuidAttribute;

			public MembershipTypeFilterBuilder(string objectGuidAttribute)
				: base(null)
			{
				this.objectGuidAttribute = objectGuidAttribute;
			}

			/// <summary>
			/// Selecting both types matches every object. Assigned alone matches objects outside
			/// the rule-based set, and RuleBased alone matches objects inside it. ne produces the
			/// opposite filter in each case; for example, ne with only "assigned" gives the
			/// rule-based set itself.
			/// </summary>
			public override void AddFilter(SimpleCriteriaItem item, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				StringComparer comparer = CriteriaOperators.Comparer;
				if (comparer.Equals(item.Operator, "eq"))
				{
					MembershipTypes membershipType = GetValue(item);
					if (membershipType == (MembershipTypes.Assigned | MembershipTypes.RuleBased))
					{
						result.Append("(objectClass=*)");
						return;
					}
					if (membershipType == MembershipTypes.Assigned)
					{
						result.Append("(!");
						AddRuleBasedGroupGuidsFilter(context, result);
						result.Append(")");
						return;
					}
					AddRuleBasedGroupGuidsFilter(context, result);
					return;
				}
				if (comparer.Equals(item.Operator, "ne"))
				{
					MembershipTypes membershipType2 = GetValue(item);
					if (membershipType2 == (MembershipTypes.Assigned | MembershipTypes.RuleBased))
					{
						result.Append("(!(objectClass=*))");
						return;
					}
					if (membershipType2 == MembershipTypes.Assigned)
					{
						AddRuleBasedGroupGuidsFilter(context, result);
						return;
					}
					result.Append("(!");
					AddRuleBasedGroupGuidsFilter(context, result);
					result.Append(")");
					return;
				}
				throw CreateInvalidCriteriaException(string.Format(CultureInfo.CurrentCulture, DirectoryStrings.OperatorNotSupportedForPropertyTemplate, item.Operator, "adm-SearchAttrMembershipType"));
			}

			/// <summary>
			/// Values are folded into a flag set, so duplicates do no harm. An empty list, a
			/// non-string value, or any text other than the two names is invalid.
			/// </summary>
			private static MembershipTypes GetValue(SimpleCriteriaItem item)
			{
				object[] values = item.GetValuesSafe(ServiceContext.Instance, false);
				if (values.Length == 0)
				{
					throw CreateInvalidCriteriaException();
				}
				MembershipTypes result = MembershipTypes.None;
				for (int i = 0; i < values.Length; i++)
				{
					object value = values[i];
					string valueStr = value as string;
					if (valueStr == null)
					{
						throw CreateInvalidCriteriaException();
					}
					if (StringComparer.OrdinalIgnoreCase.Equals(valueStr, "assigned"))
					{
						result |= MembershipTypes.Assigned;
					}
					else
					{
						if (!StringComparer.OrdinalIgnoreCase.Equals(valueStr, "rule-based"))
						{
							throw CreateInvalidCriteriaException();
						}
						result |= MembershipTypes.RuleBased;
					}
				}
				return result;
			}

			/// <summary>
			/// Asks the extending-object fetcher for adm-ExtendingGroup objects whose
			/// adm-GroupMembershipType equals 1. It then writes an OR of equality clauses on
			/// objectGuidAttribute for their adm-ExtendingObjectGuid values. Results without a GUID
			/// are skipped. If none remain, a match-nothing filter is written so the output is
			/// still one well-formed clause.
			/// </summary>
			private void AddRuleBasedGroupGuidsFilter(ConvertCriteriaContext context, StringBuilder result)
			{
				Criteria criteria = new Criteria();
				criteria.AddType("adm-ExtendingGroup", new SimpleCriteriaItem
				{
					Property = "adm-GroupMembershipType",
					Operator = "eq",
					Values = 
					{
						1,
					},
				});
				IEnumerable<AdmSearchResult> extendingObjects = context.ExtendingObjectFetcher.FetchExtendingObjects
					(criteria, new string[] { "adm-ExtendingObjectGuid" }, true);
				bool hasResult = false;
				foreach (AdmSearchResult extendingObject in extendingObjects)
				{
					Guid? extendingObjectGuid = extendingObject.GetGuidValue("adm-ExtendingObjectGuid");
					if (extendingObjectGuid != null)
					{
						if (!hasResult)
						{
							result.Append("(|");
							hasResult = true;
						}
						result.Append(FilterBuilder.Create(this.objectGuidAttribute, extendingObjectGuid.Value));
					}
				}

				if (!hasResult)
				{
					result.Append("(!(objectClass=*))");
				}
				else
				{
					result.Append(")");
				}
			}
		}

		/// <summary>
		/// Base for properties whose values are distinguished names, or references converted to
		/// them. AddFilter checks the operator and the values, then calls the abstract empty and
		/// equality methods that subclasses implement. ne becomes equality with negation.
		/// </summary>
		protected abstract class DNAttributeFilterBuilderBase : SimpleItemFilterBuilder
		{
			private readonly Func<string, ConvertCriteriaContext, string> valueConverter;

			protected DNAttributeFilterBuilderBase(Func<string, string> propertyConverter, Func<string, ConvertCriteriaContext, string> valueConverter)
				: base(propertyConverter)
			{
				this.valueConverter = valueConverter;
			}

			public override void AddFilter(SimpleCriteriaItem item, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				StringComparer comparer = CriteriaOperators.Comparer;
				if (comparer.Equals(item.Operator, "empty"))
				{
					bool isEmpty;
					if (!item.TryGetSingleValue(ServiceContext.Instance, false, out isEmpty))
					{
						throw CreateInvalidCriteriaException();
					}
					this.AddEmptyOperatorFilter(item.Property, isEmpty, typeInfo, context, result);
					return;
				}
				if (comparer.Equals(item.Operator, "eq"))
				{
					object[] values = item.GetValuesSafe(ServiceContext.Instance, false);
					if (values.Length == 0)
					{
						throw CreateInvalidCriteriaException();
					}
					this.AddEqualOperatorFilter(item.Property, values, item.ValueLogicalOperator, false, typeInfo, context, result);
					return;
				}
				if (comparer.Equals(item.Operator, "ne"))
				{
					object[] values = item.GetValuesSafe(ServiceContext.Instance, false);
					if (values.Length == 0)
					{
						throw CreateInvalidCriteriaException();
					}
					AddEqualOperatorFilter(item.Property, values, item.ValueLogicalOperator, true, typeInfo, context, result);
				}
				else
				{
					throw CreateInvalidCriteriaException(string.Format(CultureInfo.CurrentCulture, DirectoryStrings.OperatorNotSupportedTemplate, item.Operator));
				}
			}

			/// <summary>
			/// Applies the optional value converter, with the context, before DN-syntax escaping.
			/// </summary>
			protected override string ToFilterValue(object value, Syntax syntax, string operatorArg, ConvertCriteriaContext context)
			{
				string strValue = (string)value;
				if (strValue != null && this.valueConverter != null)
				{
					strValue = this.valueConverter(strValue, context);
				}
				return base.ToFilterValue(strValue, syntax, operatorArg, context);
			}

			/// <summary>
			/// Returns false for a missing or unparsable DN instead of throwing. Otherwise it
			/// compares the domain names extracted from both DNs, ignoring case.
			/// </summary>
			protected static bool AreDNsFromSameDomain(string dn1, string dn2)
			{
				if (string.IsNullOrEmpty(dn1) || string.IsNullOrEmpty(dn2))
				{
					return false;
				}
				DN parsedDn1;
				try
				{
					parsedDn1 = new DN(dn1);
				}
				catch (InvalidDNException)
				{
					return false;
				}
				DN parsedDn2;
				try
				{
					parsedDn2 = new DN(dn2);
				}
				catch (InvalidDNException)
				{
					return false;
				}
				return StringComparer.OrdinalIgnoreCase.Equals(Transform.ExtractDomainNameFromDN(parsedDn1), Transform.ExtractDomainNameFromDN(parsedDn2));
			}

			protected abstract void AddEmptyOperatorFilter(string property, bool isEmpty, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result);

			protected abstract void AddEqualOperatorFilter(string property, object[] values, LogicalOperator logicalOperator, bool addNegation, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result);

			/// <summary>
			/// Convenience overload for a single value; the Or operator has no effect with one
			/// value.
			/// </summary>
			protected void AddDNPropertyEqualOperatorFilter(string property, bool directOnly, object value, bool addNegation, ConvertCriteriaContext context, StringBuilder result)
			{
				AddDNPropertyEqualOperatorFilter(property, directOnly, new object[]
				{
					value
				}, LogicalOperator.Or, addNegation, context, result);
			}

			/// <summary>
			/// With directOnly the value is matched by plain equality. Otherwise the filter puts
			/// the extensible-match rule OID between property and value, giving "(p:OID:=value)".
			/// Several values are grouped under the logical operator, and negation applies to each
			/// value. The direct path goes through the virtual ToFilterValue, while the other path
			/// always escapes with the DN syntax.
			/// </summary>
			protected void AddDNPropertyEqualOperatorFilter(string property, bool directOnly, object[] values, LogicalOperator logicalOperator, bool addNegation, ConvertCriteriaContext context, StringBuilder result)
			{
				Syntax syntax = ServiceDirectorySchemaProvider.Schema.GetSyntax(SyntaxType.DN);
				if (1 < values.Length)
				{
					result.Append("(" + FormatLogicalOperator(logicalOperator));
				}
				foreach (object value in values)
				{
					if (directOnly)
					{
						string filterValue;
						filterValue = ToFilterValue(value, syntax, null, context);
						AddPropertyOperatorValueFilter(property, "=", filterValue, addNegation, result);
					}
					else
					{
						string filterValue = ToFilterValueForInChainMatchingRule(value, context);
						AddPropertyOperatorValueFilter(property, ":1.2.840.113556.1.4.1941:=", filterValue, addNegation, result);
					}
				}
				if (1 < values.Length)
				{
					result.Append(")");
				}
			}

			/// <summary>
			/// Same conversion as ToFilterValue, but fixed to the DN syntax with no escaping
			/// options and not open to override.
			/// </summary>
			private string ToFilterValueForInChainMatchingRule(object value, ConvertCriteriaContext context)
			{
				Syntax syntax = ServiceDirectorySchemaProvider.Schema.GetSyntax(SyntaxType.DN);
				string strValue = (string)value;
				if (strValue != null && this.valueConverter != null)
				{
					strValue = this.valueConverter(strValue, context);
				}
				return syntax.ToLdapFilter(strValue, EscapeLdapFilterOptions.None);
			}
		}

		/// <summary>
		/// attributeName, when set, replaces the criteria property name in the filter. direct
		/// chooses plain equality instead of the extensible match in
		/// AddDNPropertyEqualOperatorFilter.
		/// </summary>
		protected class DNAttributeFilterBuilder : DNAttributeFilterBuilderBase
		{
			private readonly string attributeName;
			private readonly bool direct;

			public DNAttributeFilterBuilder(string attributeName, bool direct, Func<string, string> propertyConverter, Func<string, ConvertCriteriaContext, string> valueConverter)
				: base(propertyConverter, valueConverter)
			{
				this.attributeName = attributeName;
				this.direct = direct;
			}

			protected string AttributeName
			{
				get { return this.attributeName; }
			}

			/// <summary>
			/// empty true gives "(!(a=*))" and empty false gives "(a=*)".
			/// </summary>
			protected override void AddEmptyOperatorFilter(string property, bool isEmpty, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				string attribute = this.attributeName ?? property;
				this.AddPropertyOperatorValueFilter(attribute, "=", "*", isEmpty, result);
			}

			protected override void AddEqualOperatorFilter(string property, object[] values, LogicalOperator logicalOperator, bool addNegation, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				string attributeName = (this.attributeName ?? property);
				this.AddDNPropertyEqualOperatorFilter(attributeName, this.direct, values, logicalOperator, addNegation, context, result);
			}

			protected bool Direct
			{
				get { return this.direct; }
			}
		}

		/// <summary>
		/// Resolves owner references into a map from GUID to DN and lets the subclass render that
		/// map. Each owner is looked up together with its sync partner and, when
		/// includeParentGroups is set, the groups above it.
		/// </summary>
		protected abstract class OwnersFilterBuilderBase : DNAttributeFilterBuilderBase
		{
			private readonly bool includeParentGroups;

			protected abstract DirectoryType DirectoryType { get; }

			protected OwnersFilterBuilderBase(bool includeParentGroups, Func<string, ConvertCriteriaContext, string> valueConverter)
				: base(null, valueConverter)
			{
				this.includeParentGroups = includeParentGroups;
			}

			/// <summary>
			/// Each value must be a string, and its sync partner DN, if any, is looked up as well.
			/// Each reference is resolved to an objectGuid; duplicate GUIDs are dropped and the
			/// first DN seen is kept. Parent group GUIDs are gathered only for owners not yet in
			/// the map. They are turned into DNs in one ConvertToDNs call at the end, without
			/// replacing owners already in the map. If nothing resolves, the filter matches
			/// nothing, or everything under ne.
			/// </summary>
			protected override void AddEqualOperatorFilter(string property, object[] values, LogicalOperator logicalOperator, bool addNegation, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				List<string> ownerStrs = new List<string>(values.Length * 2);
				foreach (object value in values)
				{
					string strValue = value as string;
					if (strValue == null)
					{
						throw CreateInvalidCriteriaException();
					}
					ownerStrs.Add(strValue);
					string syncPartnerDN = context.GetSyncPartnerDN(strValue);
					if (syncPartnerDN != null)
					{
						ownerStrs.Add(syncPartnerDN);
					}
				}
				Dictionary<Guid, string> ownerGuid2DNs = new Dictionary<Guid, string>();
				HashSet<Guid> parentGroupGuids = null;
				foreach (string ownerStr in ownerStrs)
				{
					AdmSearchResult owner = context.FindObject(ownerStr, new string[] { "objectGuid" });
					Guid? ownerGuid;
					if (owner == null)
					{
						ownerGuid = new Guid?();
					}
					else
					{
						ownerGuid = owner.GetObjectGuid();
					}
					Guid? ownerGuid2 = ownerGuid;
					if (ownerGuid2 != null && !ownerGuid2DNs.ContainsKey(ownerGuid2.Value))
					{
						// owner is not null here, because ownerGuid has a value only when an
						// object was found.
						ownerGuid2DNs.Add(ownerGuid2.Value, owner.AdsPath.DN);
						if (this.includeParentGroups)
						{
							Guid[] parentGroups = context.GetParentGroups(ownerStr);
							if (parentGroupGuids == null)
							{
								parentGroupGuids = new HashSet<Guid>();
							}
							foreach (Guid parentGroupGuid in parentGroups)
							{
								if (!ownerGuid2DNs.ContainsKey(parentGroupGuid))
								{
									parentGroupGuids.Add(parentGroupGuid);
								}
							}
						}
					}
				}
				if (!parentGroupGuids.IsNullOrEmpty())
				{
					foreach (KeyValuePair<Guid, string> pair in context.ConvertToDNs(parentGroupGuids))
					{
						if (!ownerGuid2DNs.ContainsKey(pair.Key))
						{
							ownerGuid2DNs.Add(pair.Key, pair.Value);
						}
					}
				}
				if (ownerGuid2DNs.Count == 0)
				{
					AddNoObjectFilter(addNegation, result);
					return;
				}
				AddEqualOperatorFilter(ownerGuid2DNs, addNegation, typeInfo, context, result);
			}

			protected abstract void AddEqualOperatorFilter(IDictionary<Guid, string> ownerGuid2DNs, bool addNegation, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result);

			/// <summary>
			/// Matches objects listed as managed by any of the owners. The owner GUIDs, plus the
			/// GUIDs of the hidden synced Azure AD objects returned for them, become the values of
			/// one adm-ManagedByListGuids equality item. The return value says whether a clause was
			/// written. When it is false nothing was appended, and the caller must write its own
			/// clause.
			/// </summary>
			protected bool AddEqualAdmManagedByListGuidsFilter(IDictionary<Guid, string> ownerGuid2DNs, ConvertCriteriaContext context, StringBuilder result)
			{
				SimpleCriteriaItem attributeItem = new SimpleCriteriaItem
				{
					Property = "adm-ManagedByListGuids",
					Operator = "eq",
					ValueLogicalOperator = LogicalOperator.Or,
				};
				attributeItem.AddValues(ownerGuid2DNs.Keys);

				foreach (AdmSearchResult azureObject in context.GetAzureADHiddenSyncedObjects(ownerGuid2DNs, new string[] { "objectGuid" }))
				{
					Guid? objectGuid = azureObject.GetObjectGuid();
					if (objectGuid != null)
					{
						attributeItem.Values.Add(objectGuid.Value);
					}
				}
				Criteria criteria = new Criteria();
				criteria.AddType("*", attributeItem);
				return AddExtendingObjectGuidsFilter(this.DirectoryType, criteria, false, context, result);
			}

			/// <summary>
			/// Selects extending objects whose adm-ManagedByListGuids has values; isEmpty negates
			/// the resulting GUID filter. Returns false, with nothing appended, when there are
			/// none.
			/// </summary>
			protected bool AddFilterBackendOwnersEmptyFilter(bool isEmpty, ConvertCriteriaContext context, StringBuilder result)
			{
				Criteria criteria = new Criteria();
				criteria.AddType("*", new SimpleCriteriaItem
				{
					Property = "adm-ManagedByListGuids",
					Operator = "empty",
					Values = { false, },
				});
				return AddExtendingObjectGuidsFilter(this.DirectoryType, criteria, isEmpty, context, result);
			}
		}

		/// <summary>
		/// Base for filters on the objects that given owners manage, built from the owner lists
		/// stored on those objects.
		/// </summary>
		protected abstract class ManagedObjectsFilterBuilderBase : DNAttributeFilterBuilderBase
		{
			protected ManagedObjectsFilterBuilderBase(Func<string, ConvertCriteriaContext, string> valueConverter)
				: base(null, valueConverter)
			{
			}

			/// <summary>
			/// For each value, loads that object and collects the DNs in its adm-ManagedByList and,
			/// when includeManagedBy is set, in its managedBy. Values that match no object add
			/// nothing, and non-string values are invalid. The set ignores case, so the same DN
			/// found in both attributes appears once.
			/// </summary>
			protected static HashSet<string> GetAllOwnerDNs(object[] values, bool includeManagedBy, ConvertCriteriaContext context)
			{
				HashSet<string> ownerDNs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				for (int i = 0; i < values.Length; i++)
				{
					string ownerStr = values[i] as string;
					if (ownerStr == null)
					{
						throw CreateInvalidCriteriaException();
					}
					string[] attributes = includeManagedBy
						? new string[] { "managedBy", "adm-ManagedByList" }
						: new string[] { "adm-ManagedByList" };
					AdmSearchResult owner = context.FindObject(ownerStr, attributes);
					if (owner != null)
					{
						if (includeManagedBy)
						{
							string ownerDN = owner.GetValue<string>("managedBy");
							if (ownerDN != null)
							{
								ownerDNs.Add(ownerDN);
							}
						}
						string[] backendOwners = owner.GetValues<string>("adm-ManagedByList");
						if (backendOwners != null && 0 < backendOwners.Length)
						{
							ownerDNs.UnionWith(backendOwners);
						}
					}
				}
				return ownerDNs;
			}
		}

		/// <summary>
		/// The empty operator tests managedObjectsProperty together with the extending objects that
		/// carry adm-ManagedByListGuids. eq matches objects whose distinguishedName is one of the
		/// collected DNs.
		/// </summary>
		protected class DirectManagedObjectsFilterBuilder : ManagedObjectsFilterBuilderBase
		{
			private readonly string managedObjectsProperty;

			public DirectManagedObjectsFilterBuilder(string managedObjectsProperty, Func<string, ConvertCriteriaContext, string> valueConverter)
				: base(valueConverter)
			{
				this.managedObjectsProperty = managedObjectsProperty;
			}

			/// <summary>
			/// Empty means no value in the attribute and not among the objects referenced by
			/// extending data; non-empty means either of those. When no extending data exists, the
			/// extra clause is left out and the group holds only the attribute test.
			/// </summary>
			protected override void AddEmptyOperatorFilter(string property, bool isEmpty, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				if (isEmpty)
				{
					result.Append("(&");
					result.Append(FilterBuilder.CreateAttributeDoesNotHaveValueFilter(this.managedObjectsProperty));
					AddExternalObjectsEmptyManagedObjectsFilter(true, context, result);
					result.Append(")");
					return;
				}
				result.Append("(|");
				result.Append(FilterBuilder.CreateAttributeHasValueFilter(this.managedObjectsProperty));
				AddExternalObjectsEmptyManagedObjectsFilter(false, context, result);
				result.Append(")");
			}

			/// <summary>
			/// If no DN was collected, the filter matches nothing, or everything under ne.
			/// Otherwise it is an OR of distinguishedName equality clauses, negated as a whole for
			/// ne.
			/// </summary>
			protected override void AddEqualOperatorFilter(string property, object[] values, LogicalOperator logicalOperator, bool addNegation, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				HashSet<string> ownerDNs = GetAllOwnerDNs(values, true, context);
				if (ownerDNs.Count == 0)
				{
					if (!addNegation)
					{
						result.Append("(!(objectClass=*))");
						return;
					}
					result.Append("(objectClass=*)");
					return;
				}
				else
				{
					Syntax syntax = ServiceDirectorySchemaProvider.Schema.GetSyntax(SyntaxType.DN);
					if (addNegation)
					{
						result.Append("(!");
					}
					result.Append("(|");
					foreach (string ownerDN in ownerDNs)
					{
						string filterValue = this.ToFilterValue(ownerDN, syntax, null, context);
						result.Append("(");
						result.Append("distinguishedName");
						result.Append("=");
						result.Append(filterValue);
						result.Append(")");
					}
					result.Append(")");
					if (addNegation)
					{
						result.Append(")");
					}
					return;
				}
			}

			/// <summary>
			/// Collects every GUID stored as a byte array in adm-ManagedByListGuids of the fetched
			/// extending objects. isEmpty writes an exclusion of those GUIDs; otherwise an OR of
			/// them is written. If the set is empty, nothing is appended in either case.
			/// </summary>
			private static void AddExternalObjectsEmptyManagedObjectsFilter(bool isEmpty, ConvertCriteriaContext context, StringBuilder result)
			{
				Criteria criteria = new Criteria();
				criteria.AddType("*", new SimpleCriteriaItem
				{
					Property = "adm-ManagedByListGuids",
					Operator = "empty",
					Values = 
					{
						false,
					},
				});
				IEnumerable<AdmSearchResult> extendingObjects = context.ExtendingObjectFetcher.FetchExtendingObjects
					(criteria, new string[] { "adm-ManagedByListGuids", }, true);
				HashSet<Guid> bases = new HashSet<Guid>();
				foreach (AdmSearchResult extendingObject in extendingObjects)
				{
					if (extendingObject.Properties.Contains("adm-ManagedByListGuids"))
					{
						foreach (object value in extendingObject.Properties["adm-ManagedByListGuids"].Values)
						{
							byte[] bytes = value as byte[];
							if (bytes != null)
							{
								bases.Add(new Guid(bytes));
							}
						}
					}
				}
				if (isEmpty)
				{
					if (bases.Count != 0)
					{
						result.Append("(!(|");
						foreach (Guid baseGuid in bases)
						{
							result.Append(FilterBuilder.Create(baseGuid));
						}
						result.Append("))");
						return;
					}
				}
				else if (bases.Count != 0)
				{
					result.Append("(|");
					foreach (Guid baseGuid in bases)
					{
						result.Append(FilterBuilder.Create(baseGuid));
					}
					result.Append(")");
				}
			}
		}

		/// <summary>
		/// eq resolves each collected DN to its GUID and, for group objects, adds the GUIDs
		/// returned by GetGroupMembers. The filter then matches those GUIDs on objectGuidProperty.
		/// The empty operator is not supported.
		/// </summary>
		protected class ManagedObjectsFilterBuilder : ManagedObjectsFilterBuilderBase
		{
			private readonly string objectGuidProperty;
			private readonly bool includeManagedBy;

			public ManagedObjectsFilterBuilder(string objectGuidProperty, bool includeManagedBy)
				: base(null)
			{
				this.objectGuidProperty = objectGuidProperty;
				this.includeManagedBy = includeManagedBy;
			}

			protected override void AddEmptyOperatorFilter(string property, bool isEmpty, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				throw CreateInvalidCriteriaException(string.Format(CultureInfo.CurrentCulture, DirectoryStrings.OperatorNotSupportedForPropertyTemplate, "empty", property));
			}

			protected override void AddEqualOperatorFilter(string property, object[] values, LogicalOperator logicalOperator, bool addNegation, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				HashSet<string> ownerDNs = GetAllOwnerDNs(values, this.includeManagedBy, context);
				HashSet<Guid> objectGuids = new HashSet<Guid>();
				foreach (string ownerDN in ownerDNs)
				{
					AdmSearchResult owner = context.FindObject(ownerDN, new string[] { "objectGuid", "objectClass" });
					if (owner != null)
					{
						Guid? ownerGuid = owner.GetObjectGuid();
						if (ownerGuid != null)
						{
							objectGuids.Add(ownerGuid.Value);
						}
						if (StringComparer.OrdinalIgnoreCase.Equals(owner.ObjectType, "group"))
						{
							ICollection<Guid> groupMemberGuids = context.GetGroupMembers(ownerDN);
							objectGuids.UnionWith(groupMemberGuids);
						}
					}
				}
				if (objectGuids.Count == 0)
				{
					if (!addNegation)
					{
						result.Append("(!(objectClass=*))");
						return;
					}
					result.Append("(objectClass=*)");
					return;
				}
				else
				{
					if (addNegation)
					{
						result.Append("(!");
					}
					result.Append("(|");
					foreach (Guid objectGuid in objectGuids)
					{
						result.Append(FilterBuilder.Create(this.objectGuidProperty, objectGuid));
					}
					result.Append(")");
					if (addNegation)
					{
						result.Append(")");
					}
					return;
				}
			}
		}

		/// <summary>
		/// The directory type is fixed per builder, so eq and ne resolve at conversion time to a
		/// constant filter. That filter is either "(objectClass=*)", matching everything, or
		/// "(!(objectClass=*))", matching nothing. Relational operators are rejected.
		/// </summary>
		protected class DirectoryTypePropertyFilterBuilder : SimpleItemFilterBuilder
		{
			private readonly DirectoryType directoryType;

			public DirectoryTypePropertyFilterBuilder(DirectoryType directoryType)
				: base(null)
			{
				this.directoryType = directoryType;
			}

			protected override void AddEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				if (this.IsEqualMatch(item))
				{
					result.Append("(objectClass=*)");
					return;
				}
				result.Append("(!(objectClass=*))");
			}

			protected override void AddNotEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				if (this.IsNotEqualMatch(item))
				{
					result.Append("(objectClass=*)");
					return;
				}
				result.Append("(!(objectClass=*))");
			}

			protected override void AddLessOrEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				throw CreateInvalidOperatorException("le");
			}

			protected override void AddLessOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				throw CreateInvalidOperatorException("lt");
			}

			protected override void AddGreaterOrEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				throw CreateInvalidOperatorException("ge");
			}

			protected override void AddGreaterOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				throw CreateInvalidOperatorException("gt");
			}

			/// <summary>
			/// No values never match, and several values under And never match. Under Or, any equal
			/// value matches; for example, an Azure builder given "on-premises" and "azure" with Or
			/// returns true.
			/// </summary>
			private bool IsEqualMatch(SimpleCriteriaItem item)
			{
				object[] values = item.GetValuesSafe(ServiceContext.Instance, false);
				if (values.Length == 0)
				{
					return false;
				}
				if (values.Length == 1)
				{
					return this.IsItemValueEqualDirectoryType(values[0]);
				}
				if (item.ValueLogicalOperator == LogicalOperator.And)
				{
					return false;
				}
				for (int i = 0; i < values.Length; i++)
				{
					if (this.IsItemValueEqualDirectoryType(values[i]))
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// No values give false, and one value gives the negated comparison. Several values
			/// under Or always give true; under And the result is true only if no value names this
			/// builder's type.
			/// </summary>
			private bool IsNotEqualMatch(SimpleCriteriaItem item)
			{
				object[] values = item.GetValuesSafe(ServiceContext.Instance, false);
				if (values.Length == 0)
				{
					return false;
				}
				if (values.Length == 1)
				{
					return !this.IsItemValueEqualDirectoryType(values[0]);
				}
				if (item.ValueLogicalOperator == LogicalOperator.Or)
				{
					return true;
				}
				for (int i = 0; i < values.Length; i++)
				{
					if (this.IsItemValueEqualDirectoryType(values[i]))
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Only the name of this builder's own type counts: "on-premises" for OnPremise and
			/// "azure" for AzureAD, compared without regard to case. Other directory types and
			/// non-string values never match.
			/// </summary>
			private bool IsItemValueEqualDirectoryType(object value)
			{
				string valueStr = value as string;
				if (valueStr == null)
				{
					return false;
				}
				if (this.directoryType == DirectoryType.OnPremise)
				{
					return StringComparer.OrdinalIgnoreCase.Equals(valueStr, "on-premises");
				}
				return this.directoryType == DirectoryType.AzureAD && StringComparer.OrdinalIgnoreCase.Equals(valueStr, "azure");
			}

			private static Exception CreateInvalidOperatorException(string operatorName)
			{
				return CreateInvalidCriteriaException(string.Format(CultureInfo.CurrentCulture, DirectoryStrings.OperatorNotSupportedForPropertyTemplate, operatorName, "adm-SearchAttrDirectoryType"));
			}
		}

		protected Criteria2LdapFilterConverterBase()
		{
			this.simpleItemFilterBuilderProvider = new Lazy<SimpleItemFilterBuilderProvider>(new Func<SimpleItemFilterBuilderProvider>(this.CreateSimpleItemFilterBuilderProvider));
		}

		/// <summary>
		/// Advanced items are passed to the derived converter without the object type information.
		/// </summary>
		protected abstract void AddAdvancedItemFilter(AdvancedCriteriaItem item, ConvertCriteriaContext context, StringBuilder result);

		/// <summary>
		/// Must append exactly one clause that selects objects of the type. It is also used
		/// negated, both in the other-types branch and by ObjectTypeFilterBuilder.
		/// </summary>
		protected abstract void AddObjectTypeFilter(string objectType, ConvertCriteriaContext context, StringBuilder result);

		/// <summary>
		/// Used as the property converter of most builders created in
		/// CreateSimpleItemFilterBuilderProvider.
		/// </summary>
		protected abstract string ConvertPropertyName(string origName);

		/// <summary>
		/// Entry point. Each call writes into its own StringBuilder, so the instance can be reused
		/// for further conversions.
		/// </summary>
		public string ToFilter(Criteria criteria, ConvertCriteriaContext context)
		{
			StringBuilder result = new StringBuilder();
			this.AddFilter(criteria, context, result);
			return result.ToString();
		}

		/// <summary>
		/// Null criteria or no types match every object. A single "*" type with items is converted
		/// with an other-types context that excludes nothing, and a single named type becomes
		/// "(&amp;type items)". With several types the result is an OR, and the "*" entry is
		/// written last, ANDed with the negation of each named type so the branches do not overlap.
		/// Example: user plus "*" gives "(|(&amp;U A)(&amp;(!U) B))", where U is the user type
		/// filter.
		/// </summary>
		protected virtual void AddFilter(Criteria criteria, ConvertCriteriaContext context, StringBuilder result)
		{
			if (criteria == null)
			{
				result.Append("(objectClass=*)");
				return;
			}
			IList<string> types = criteria.ObjectTypes;
			if (types.Count == 0)
			{
				result.Append("(objectClass=*)");
				return;
			}
			if (types.Count == 1)
			{
				CompoundCriteriaItem item = criteria[types[0]];
				if (Criteria.IsAllTypesName(types[0]))
				{
					if (item.Items.Count == 0)
					{
						result.Append("(objectClass=*)");
						return;
					}
					this.AddCompoundItemFilter(item, ContextObjectTypeInfo.CreateForOther(new string[0]), context, result);
					return;
				}
				this.AddObjectTypeItem(types[0], item, context, result);
				return;
			}
			CompoundCriteriaItem otherTypesItem = null;
			result.Append("(|");
			foreach (string objectType in types)
			{
				if (Criteria.IsAllTypesName(objectType))
				{
					otherTypesItem = criteria[objectType];
				}
				else
				{
					this.AddObjectTypeItem(objectType, criteria[objectType], context, result);
				}
			}
			if (otherTypesItem != null)
			{
				this.AddOtherTypesItem(otherTypesItem, types.Filter((string objectType) => !Criteria.IsAllTypesName(objectType)).ToArray(), context, result);
			}
			result.Append(")");
		}

		/// <summary>
		/// Default builders: the String, DateTime, Timestamp and Unknown syntaxes use
		/// ConvertPropertyName, while AccountExpires and the property-keyed builders use names as
		/// given. Overrides can add entries to, or replace entries in, the returned provider.
		/// </summary>
		protected virtual SimpleItemFilterBuilderProvider CreateSimpleItemFilterBuilderProvider()
		{
			return new SimpleItemFilterBuilderProvider(new SimpleItemFilterBuilder(this.ConvertPropertyName))
			{
				SyntaxSpecificBuilders =
				{
					{ SyntaxType.String, new StringPropertyItemFilterBuilder(this.ConvertPropertyName) },
					{ SyntaxType.DateTime, new DateTimePropertyFilterBuilder(this.ConvertPropertyName) },
					{ SyntaxType.Timestamp, new TimestampPropertyFilterBuilder(this.ConvertPropertyName) },
					{ SyntaxType.AccountExpires, new AccountExpiresPropertyFilterBuilder() },
					{ SyntaxType.Unknown, new UnknownPropertyFilterBuilder(this.ConvertPropertyName) },
				},
				PropertySpecificBuilders =
				{
					{ "adm-SearchAttrAccountDisabled", new UserAccountControlFilterBuilder(ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) },
					{ "adm-SearchAttrPasswordNeverExpires", new UserAccountControlFilterBuilder(ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) },
					{ "adm-SearchAttrObjectType", new ObjectTypeFilterBuilder(this) },
					{ "adm-SearchAttrMailboxType", new MailboxTypeFilterBuilder() },
					{ "anr", new AnrFilterBuilder() },
				},
			};
		}

		/// <summary>
		/// Excludes each explicitly named type, then adds the "*" items with a context that lists
		/// those types.
		/// </summary>
		private void AddOtherTypesItem(CompoundCriteriaItem item, string[] criteriaObjectTypes, ConvertCriteriaContext context, StringBuilder result)
		{
			result.Append("(&");
			foreach (string objectType in criteriaObjectTypes)
			{
				result.Append("(!");
				this.AddObjectTypeFilter(objectType, context, result);
				result.Append(")");
			}
			AddCompoundItemFilter(item, ContextObjectTypeInfo.CreateForOther(criteriaObjectTypes), context, result);
			result.Append(")");
		}

		private void AddObjectTypeItem(string objectType, CompoundCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
		{
			result.Append("(&");
			AddObjectTypeFilter(objectType, context, result);
			AddCompoundItemFilter(item, ContextObjectTypeInfo.CreateForType(objectType), context, result);
			result.Append(")");
		}

		/// <summary>
		/// Item types not listed in the switch append nothing.
		/// </summary>
		private void AddItemFilter(CriteriaItem item, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
		{
			switch (item.ItemType)
			{
				case CriteriaItemType.Simple:
					this.AddSimpleItemFilter((SimpleCriteriaItem)item, typeInfo, context, result);
					return;
				case CriteriaItemType.Compound:
					this.AddCompoundItemFilter((CompoundCriteriaItem)item, typeInfo, context, result);
					return;
				case CriteriaItemType.Advanced:
					this.AddAdvancedItemFilter((AdvancedCriteriaItem)item, context, result);
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// No items means nothing is appended, and a single item is written without a wrapper.
		/// Several items are first written into a separate buffer, so that if every child appends
		/// nothing, no empty "(&amp;)" group is left. Otherwise they are wrapped with the item's
		/// logical operator.
		/// </summary>
		private void AddCompoundItemFilter(CompoundCriteriaItem item, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
		{
			if (item.Items.Count == 0)
			{
				return;
			}
			if (item.Items.Count == 1)
			{
				this.AddItemFilter(item.Items[0], typeInfo, context, result);
				return;
			}
			StringBuilder subResult = new StringBuilder();
			foreach (CriteriaItem subItem in item.Items)
			{
				this.AddItemFilter(subItem, typeInfo, context, subResult);
			}
			if (subResult.Length > 0)
			{
				result.Append("(" + FormatLogicalOperator(item.LogicalOperator));
				result.Append(subResult);
				result.Append(")");
			}
		}

		private void AddSimpleItemFilter(SimpleCriteriaItem item, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
		{
			this.simpleItemFilterBuilderProvider.Value.GetBuilder(item).AddFilter(item, typeInfo, context, result);
		}

		/// <summary>
		/// Any value other than And is written as OR.
		/// </summary>
		protected static string FormatLogicalOperator(LogicalOperator itemLogicalOperator)
		{
			return (itemLogicalOperator == LogicalOperator.And) ? "&" : "|";
		}

		/// <summary>
		/// Returns the exception rather than throwing it, so call sites read "throw Create...". The
		/// message defaults to the generic invalid-criteria text, and the HRESULT is fixed.
		/// </summary>
		protected static Exception CreateInvalidCriteriaException(string message = null, Exception innerException = null)
		{
			return new DirectoryComException(message ?? DirectoryStrings.ErrorCriteriaInvalid, unchecked((int)0x80005014), innerException);
		}

		/// <summary>
		/// The caller's criteria are ANDed with an adm-DirectoryType condition before fetching:
		/// equal to 2 for Azure AD, not equal to 2 otherwise. The GUIDs found are written as an OR
		/// of equality clauses on the directory's GUID attribute, with the negation around the
		/// whole group. When no usable GUID is found, nothing is written and the method returns
		/// false.
		/// </summary>
		protected static bool AddExtendingObjectGuidsFilter(DirectoryType directoryType, Criteria criteria, bool addNegation, ConvertCriteriaContext context, StringBuilder result)
		{
			criteria = criteria.MergeWith(new Criteria().AddType("*", new SimpleCriteriaItem
			{
				Property = "adm-DirectoryType",
				Operator = (directoryType == DirectoryType.AzureAD) ? "eq" : "ne",
				Values =
				{
					2,
				},
			}), LogicalOperator.And);
			IEnumerable<AdmSearchResult> extendingObjects = context.ExtendingObjectFetcher.FetchExtendingObjects
				(criteria, new string[] { "adm-ExtendingObjectGuid" }, true);
			bool hasResult = false;
			string guidProperty = GetObjectGuidProperty(directoryType);
			foreach (AdmSearchResult extendingObject in extendingObjects)
			{
				Guid? extendingObjectGuid = extendingObject.GetGuidValue("adm-ExtendingObjectGuid");
				if (extendingObjectGuid == null)
				{
					continue;
				}
				if (!hasResult)
				{
					if (addNegation)
					{
						result.Append("(!");
					}
					result.Append("(|");
					hasResult = true;
				}
				result.Append(FilterBuilder.Create(guidProperty, extendingObjectGuid.Value));
			}

			if (hasResult)
			{
				result.Append(")");
				if (addNegation)
				{
					result.Append(")");
				}
			}
			return hasResult;
		}

		/// <summary>
		/// Azure AD objects are matched by adm-ObjectID; every other directory type uses
		/// objectGuid.
		/// </summary>
		protected static string GetObjectGuidProperty(DirectoryType directoryType)
		{
			if (directoryType != DirectoryType.AzureAD)
			{
				return "objectGuid";
			}
			else
			{
				return "adm-ObjectID";
			}
		}

		/// <summary>
		/// Account expiry, built on the timestamp builder with unconverted names and an extra
		/// "expired" operator. This class writes both the equality and the inequality forms for all
		/// special values, so Never is always tested together with zero.
		/// </summary>
		private class AccountExpiresPropertyFilterBuilder : TimestampPropertyFilterBuilder
		{
			public AccountExpiresPropertyFilterBuilder()
				: base(null)
			{
			}

			public override void AddFilter(SimpleCriteriaItem item, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				if (CriteriaOperators.Comparer.Equals(item.Operator, "expired"))
				{
					this.AddExpiredOperatorFilter(item, context, result);
					return;
				}
				base.AddFilter(item, typeInfo, context, result);
			}

			/// <summary>
			/// Unspecified gives the zero clause alone. Never and NeverOrUnspecified both give the
			/// OR of the zero and long.MaxValue clauses. Returning true skips the base class's
			/// switch.
			/// </summary>
			protected override bool AddIsSpecialValueFilter(string property, TimestampSpecialValue specialValue, StringBuilder result)
			{
				if (specialValue == TimestampSpecialValue.Unspecified)
				{
					this.AddIsUnspecifiedFilter(property, result);
				}
				else
				{
					result.Append("(|");
					this.AddIsUnspecifiedFilter(property, result);
					this.AddIsNeverFilter(property, result);
					result.Append(")");
				}
				return true;
			}

			/// <summary>
			/// Unspecified excludes only zero; the other special values exclude both zero and
			/// long.MaxValue.
			/// </summary>
			protected override bool AddIsNotSpecialValueFilter(string property, TimestampSpecialValue specialValue, StringBuilder result)
			{
				if (specialValue == TimestampSpecialValue.Unspecified)
				{
					result.Append("(!");
					this.AddIsUnspecifiedFilter(property, result);
					result.Append(")");
				}
				else
				{
					result.Append("(&");
					result.Append("(!");
					this.AddIsUnspecifiedFilter(property, result);
					result.Append(")");
					result.Append("(!");
					this.AddIsNeverFilter(property, result);
					result.Append(")");
					result.Append(")");
				}
				return true;
			}

			/// <summary>
			/// The single Boolean value chooses the branch. True gives a value at or before now
			/// that is not zero, that is "(&amp;(p&lt;=now)(!(p=0)))". False gives a value at or
			/// after now, or zero, or long.MaxValue. The current time is written as a file time
			/// through the Timestamp override of ToFilterValue.
			/// </summary>
			private void AddExpiredOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				bool addNegation;
				if (!item.TryGetSingleValue(ServiceContext.Instance, false, out addNegation))
				{
					throw CreateInvalidCriteriaException();
				}
				if (addNegation)
				{
					result.Append("(&");
					this.AddPropertyOperatorValueFilter(item.Property, "<=", ToFilterValue(context.GetNowUtc(), context), false, result);
					base.AddPropertyOperatorValueFilter(item.Property, "=", 0L.ToString(CultureInfo.InvariantCulture), true, result);
					result.Append(")");
					return;
				}
				result.Append("(|");
				this.AddPropertyOperatorValueFilter(item.Property, ">=", ToFilterValue(context.GetNowUtc(), context), false, result);
				this.AddPropertyOperatorValueFilter(item.Property, "=", 0L.ToString(CultureInfo.InvariantCulture), false, result);
				this.AddPropertyOperatorValueFilter(item.Property, "=", long.MaxValue.ToString(CultureInfo.InvariantCulture), false, result);
				result.Append(")");
			}
		}

		/// <summary>
		/// eq and ne pass each type name to the owning converter's AddObjectTypeFilter, and empty
		/// tests whether objectClass is present. Unlike the other builders, this one compares
		/// operator names with OrdinalIgnoreCase.
		/// </summary>
		private class ObjectTypeFilterBuilder : SimpleItemFilterBuilder
		{
			private readonly Criteria2LdapFilterConverterBase owner;

			public ObjectTypeFilterBuilder(Criteria2LdapFilterConverterBase owner)
				: base(null)
			{
				this.owner = owner;
			}

			public override void AddFilter(SimpleCriteriaItem item, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				StringComparer comparer = StringComparer.OrdinalIgnoreCase;
				if (comparer.Equals(item.Operator, "eq"))
				{
					object[] values = item.GetValuesSafe(ServiceContext.Instance, false);
					this.AddEqualOperatorFilter(values, false, item.ValueLogicalOperator, context, result);
					return;
				}
				if (comparer.Equals(item.Operator, "ne"))
				{
					object[] values = item.GetValuesSafe(ServiceContext.Instance, false);
					this.AddEqualOperatorFilter(values, true, item.ValueLogicalOperator, context, result);
					return;
				}
				if (comparer.Equals(item.Operator, "empty"))
				{
					bool addNegation;
					if (!item.TryGetSingleValue(ServiceContext.Instance, false, out addNegation))
					{
						throw CreateInvalidCriteriaException();
					}
					// Every object has objectClass, so empty true matches nothing and empty false
					// matches everything.
					this.AddPropertyOperatorValueFilter("objectClass", "=", "*", addNegation, result);
					return;
				}
				throw CreateInvalidCriteriaException(string.Format(CultureInfo.CurrentCulture, DirectoryStrings.OperatorNotSupportedTemplate, item.Operator));
			}

			/// <summary>
			/// Negation wraps each type filter, and several values are grouped by the item's value
			/// operator. So ne with user and group under And means "neither type".
			/// </summary>
			private void AddEqualOperatorFilter(object[] values, bool addNegation, LogicalOperator logicalOperator, ConvertCriteriaContext context, StringBuilder result)
			{
				if (values.Length == 0)
				{
					throw CreateInvalidCriteriaException();
				}
				if (1 < values.Length)
				{
					result.Append("(" + FormatLogicalOperator(logicalOperator));
				}
				foreach (object value in values)
				{
					string objectType = value as string;
					if (objectType == null)
					{
						throw CreateInvalidCriteriaException(string.Format(CultureInfo.CurrentCulture, DirectoryStrings.ValueNotSupportedTemplate, value));
					}
					if (addNegation)
					{
						result.Append("(!");
					}
					this.owner.AddObjectTypeFilter(objectType, context, result);
					if (addNegation)
					{
						result.Append(")");
					}
				}
				if (1 < values.Length)
				{
					result.Append(")");
				}
			}
		}

		/// <summary>
		/// Attributes of unknown syntax accept the usual operators, but an unrecognised operator
		/// yields a match-nothing filter instead of an error.
		/// </summary>
		private class UnknownPropertyFilterBuilder : SimpleItemFilterBuilder
		{
			public UnknownPropertyFilterBuilder(Func<string, string> propertyConverter)
				: base(propertyConverter)
			{
			}

			protected override void AddUnknownOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				result.Append("(!(objectClass=*))");
			}
		}

		/// <summary>
		/// For "anr", ne is just the negated equality for each value, without the absent-attribute
		/// alternative that the base class adds.
		/// </summary>
		private class AnrFilterBuilder : StringPropertyItemFilterBuilder
		{
			public AnrFilterBuilder()
				: base(null)
			{
			}

			protected override void AddNotEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
			{
				AddOperatorFilterCore(item, "=", null, true, context, result);
			}
		}
	}
}
