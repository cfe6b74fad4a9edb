using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap.Filter.PropertyCriteria;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Ldap.Filter
{
	/// <summary>
	/// Contains methods to read search criteria from a LDAP search filter.
	/// </summary>
	public static class SearchCriteriaLdapFilterReader
	{
		#region Private members

		const string emptyValueReplacement = "\\00";
		const string nowTimestampValueReference = "%adm-CurrentDateTime:format[timestamp]%";
		const string nowDateTimeValueReference = "%adm-CurrentDateTime:format[yyyyMMddHHmmss.0Z],,,utc%";
		const string periodTimestampStartPart = "%adm-CurrentDateTime:format[timestamp],";
		const string periodTimestampEndPart = "d%";
		const string periodDateTimeStartPart = "%adm-CurrentDateTime:format[yyyyMMddHHmmss.0Z],";
		const string periodDateTimeEndPart = "d,,utc%";
		const string logonHoursLdapAnytimeValue = "\\FF\\FF\\FF\\FF\\FF\\FF\\FF\\FF\\FF\\FF\\FF\\FF\\FF\\FF\\FF\\FF\\FF\\FF\\FF\\FF\\FF";

		#endregion Private members

		/// <summary>
		/// Reads a LDAP search filter and tries to parse it into a structure of search criteria.
		/// <para/>
		/// Returns null if LDAP search filter has unsupported structure, or contains unsupported attributes.
		/// </summary>
		/// <param name="filter">The LDAP search filter.</param>
		/// <param name="schema">The LDAP server schema object.</param>
		/// <returns><see cref="SearchCriteriaLdapFilterStructure"/> containing the attribute criteria and linking logical operator (AND or OR).</returns>
		/// <exception cref="System.ArgumentException"><paramref name="filter"/> is null or empty.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="schema"/> is null.</exception>
		public static SearchCriteriaLdapFilterStructure ReadFilter(string filter, INtdsServiceSchema schema)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(filter, "filter");
			ExceptionHelper.ThrowIfNull(schema, "schema");

			// The match-all filter is handled before parsing and gives no criteria and no type
			// restriction.
			if (StringComparer.OrdinalIgnoreCase.Equals(filter, "(objectClass=*)"))
			{
				// special case for empty filter
				return new SearchCriteriaLdapFilterStructure(
						new PropertySearchCriterion[0],
						ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR,
						new string[0]);
			}

			TreeNode<FilterComponent> rootNode;
			try
			{
				rootNode = FilterParser.Parse(filter);
			}
			catch
			{
				// Any parse failure is reported as an unsupported filter, not rethrown.
				return null;
			}

			// Only an AND root with one or two children is supported. With two, the first child
			// must be the object types and the second the criteria.
			if (rootNode.Data.ComponentType != FilterComponentType.And ||
				rootNode.Children.Count == 0 ||
				rootNode.Children.Count > 2)
			{
				return null;
			}

			// With a single child, object types are tried first. An OR of recognised object-type
			// matches is therefore always read as types, never as criteria.
			if (rootNode.Children.Count == 1)
			{
				TreeNode<FilterComponent> childNode = rootNode.Children[0];
				string[] objectTypes = GetObjectTypes(childNode);
				if (objectTypes != null)
				{
					return new SearchCriteriaLdapFilterStructure(objectTypes);
				}
				ADM_LOGICALOPERATION_ENUM logicalOperator;
				PropertySearchCriterion[] criteria = GetCriteria(childNode, schema, out logicalOperator);
				if (criteria != null)
				{
					return new SearchCriteriaLdapFilterStructure(criteria, logicalOperator);
				}
			}
			else
			{
				var types = GetObjectTypes(rootNode.Children[0]);
				if (types == null)
				{
					return null;
				}
				ADM_LOGICALOPERATION_ENUM logicalOperator;
				var criteria = GetCriteria(rootNode.Children[1], schema, out logicalOperator);
				if (criteria == null)
				{
					return null;
				}
				return new SearchCriteriaLdapFilterStructure(criteria, logicalOperator, types);
			}

			return null;
		}

		#region Criteria readers

		/// <summary>
		/// Gets the criteria structure from a node.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="schema">The LDAP server schema object.</param>
		/// <param name="logicalOperator">A logical operator (AND or OR) that links criteria on <paramref name="node" />.</param>
		/// <returns>The criteria structure.</returns>
		static PropertySearchCriterion[] GetCriteria(TreeNode<FilterComponent> node, INtdsServiceSchema schema,
			out ADM_LOGICALOPERATION_ENUM logicalOperator)
		{
			if (node.Data.ComponentType != FilterComponentType.And &&
				node.Data.ComponentType != FilterComponentType.Or)
			{
				logicalOperator = ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND;
				return null;
			}

			logicalOperator = node.Data.ComponentType ==
							  FilterComponentType.And
								  ? ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND
								  : ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR;
			try
			{
				var criteria = new PropertySearchCriterion[node.Children.Count];
				for (int i = 0; i < node.Children.Count; i++)
				{
					TreeNode<FilterComponent> childNode = node.Children[i];

					PropertySearchCriterion criterion;
					// The readers are tried in a fixed order, and the first non-null result wins.
					// Earlier readers accept more specific shapes, so moving the generic
					// property-operator-value reader ahead would make it claim nodes the
					// specialised readers recognise.
					if ((criterion = TryReadAccountExpirationCriterion(childNode)) != null)
					{
						criteria[i] = criterion;
					}
					else if ((criterion = TryReadGroupTypeCriterion(childNode)) != null)
					{
						criteria[i] = criterion;
					}
					else if ((criterion = TryReadFlagsPropertyCriterion(childNode)) != null)
					{
						criteria[i] = criterion;
					}
					else if ((criterion = TryReadDateTimePropertyCriterion(childNode)) != null)
					{
						criteria[i] = criterion;
					}
					else if ((criterion = TryReadPropertyOperatorValueCriterion(childNode, schema)) != null)
					{
						criteria[i] = criterion;
					}
					else
					{
						// One unreadable child makes the whole group unsupported; criteria are
						// never returned partially.
						return null;
					}
				}
				return criteria;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Tries to read the account expiration criterion from a node.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <returns>The account expiration criterion object; or <c>null</c> if the criterion has unsupported structure.</returns>
		static PropertySearchCriterion TryReadAccountExpirationCriterion(TreeNode<FilterComponent> node)
		{
			if (node.Children.IsNullOrEmpty())
				return null;

			if (node.Data.ComponentType != FilterComponentType.Or && node.Data.ComponentType != FilterComponentType.And)
			{
				return null;
			}

			ADM_LOGICALOPERATION_ENUM logicalOperator = node.Data.ComponentType == FilterComponentType.And
															? ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND
															: ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR;
			var criterion = new AccountExpirationCriterion { LogicalOperator = logicalOperator };
			for (int i = 0; i < node.Children.Count; i++)
			{
				AccountExpirationCriterionValue criterionValue = TryReadAccountExpirationCriterionValue(node.Children[i]);
				if (criterionValue == null)
				{
					return null;
				}
				criterion.Values.Add(criterionValue);
			}
			return criterion;
		}

		/// <summary>
		/// Tries to read the account expiration criterion value from a node.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <returns>The account expiration criterion value object; or <c>null</c> if the criterion value has unsupported structure.</returns>
		static AccountExpirationCriterionValue TryReadAccountExpirationCriterionValue(TreeNode<FilterComponent> node)
		{
			if (node.Data.ComponentType == FilterComponentType.Not)
			{
				return null;
			}

			// The two-child OR is either the bare never-expires test or never-expires OR expiry >=
			// now. Anything else falls through to the AND checks below, which reject it because
			// the first child is not a NOT node.
			if (node.Data.ComponentType == FilterComponentType.Or)
			{
				// account never expires
				if (node.Children.Count != 2)
					return null;

				// A bare never-expires filter (the attribute equals long.MaxValue or 0) is
				// recognised by passing the OR node itself.
				if (IsAccountNeverExpiredFilter(node))
					return new AccountExpirationCriterionValue(ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_NEVEREXPIRES);

				TreeNode<FilterComponent> subnode2;
				string propertyName;
				StringComparer strcmp = StringComparer.OrdinalIgnoreCase;

				// account expires in future
				bool isAccountNeverExpired = IsAccountNeverExpiredFilter(node.Children[0]);
				subnode2 = node.Children[1];
				if (isAccountNeverExpired &&
					IsGreaterThenTimestampNowFilter(subnode2, out propertyName) &&
					strcmp.Equals(propertyName, AttributeNames.AccountExpires))
				{
					return new AccountExpirationCriterionValue(ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_HASNOTEXPIRED);
				}
			}
			
			// And

			if (node.Children.Count < 2 || node.Children.Count > 3)
				return null;

			// Every AND form starts with "has a real expiry date", so accounts set to never expire
			// are excluded before any time comparison.
			if (!IsAccountNotNeverExpiredFilter(node.Children[0]))
				return null;

			StringComparer comparer = StringComparer.OrdinalIgnoreCase;
			string propName;
			ADM_PERIODCOMPARISONOPERATOR_ENUM periodCmp;
			int periodDays;

			var childNode2 = node.Children[1];
			if (node.Children.Count == 2)
			{
				// account expired
				if (IsLessThenTimestampNowFilter(childNode2, out propName))
				{
					if (!comparer.Equals(propName, AttributeNames.AccountExpires))
						return null;
					return new AccountExpirationCriterionValue(ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_HASEXPIRED);
				}
				// account expires
				else if (IsPropertyHasValueFilter(childNode2, out propName))
				{
					if (!comparer.Equals(propName, AttributeNames.AccountExpires))
						return null;
					return new AccountExpirationCriterionValue(ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRES);
				}
				// account will expire/will be expired in days
				else if (IsPeriodTimestampOperatorFilter(childNode2, out propName, out periodCmp, out periodDays) &&
					comparer.Equals(propName, AttributeNames.AccountExpires))
				{
					// A positive day count means a date ahead of now, so the account "will
					// expire". Zero or negative means the date is already behind, and the stored
					// count is made positive. For example, -14 becomes EXPIRED with 14.
					if (periodDays > 0)
					{
						return new AccountExpirationCriterionValue(
							ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_WILLEXPIRE,
							periodCmp, periodDays);
					}
					else
					{
						return new AccountExpirationCriterionValue(
							ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRED,
							periodCmp, Math.Abs(periodDays));
					}
				}
			}
			else
			{
				var node3 = node.Children[2];
				if (IsPeriodTimestampOperatorFilter(node3, out propName, out periodCmp, out periodDays) &&
					comparer.Equals(propName, AttributeNames.AccountExpires))
				{
					// account will expire in days
					if (periodDays > 0)
					{
						if (periodCmp != ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN ||
							!IsGreaterThenTimestampNowFilter(childNode2, out propName) ||
							!comparer.Equals(propName, AttributeNames.AccountExpires))
						{
							return null;
						}
						return new AccountExpirationCriterionValue(
							ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_WILLEXPIRE,
							periodCmp, periodDays);
					}
					// account has expired in days
					else
					{
						if (periodCmp != ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_MORETHAN ||
							!IsLessThenTimestampNowFilter(childNode2, out propName) ||
							!comparer.Equals(propName, AttributeNames.AccountExpires))
						{
							return null;
						}
						return new AccountExpirationCriterionValue(
							ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRED,
							periodCmp, Math.Abs(periodDays));
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Tries to read the flags property criterion from a node.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <returns>The flags property criterion object; or <c>null</c> if the criterion has unsupported structure.</returns>
		static PropertySearchCriterion TryReadFlagsPropertyCriterion(TreeNode<FilterComponent> node)
		{
			if (node.Children.IsNullOrEmpty())
				return null;

			if (node.Data.ComponentType != FilterComponentType.Or && node.Data.ComponentType != FilterComponentType.And)
			{
				return null;
			}

			string propertyName = null;
			var values = new List<FlagsPropertyCriterionValue>(node.Children.Count);
			StringComparer cmp = StringComparer.OrdinalIgnoreCase;
			
			for (int i = 0; i < node.Children.Count; i++)
			{
				string currentPropertyName;
				FlagsPropertyCriterionValue criterionValue = TryReadFlagsPropertyCriterionValue(node.Children[i], out currentPropertyName);
				if (criterionValue == null)
				{
					return null;
				}
				// Only userAccountControl flags are supported, and every child must name it.
				if (!cmp.Equals(currentPropertyName, AttributeNames.UserAccountControl))
				{
					return null;
				}
				if (propertyName == null)
				{
					propertyName = currentPropertyName;
				}
				if (!cmp.Equals(propertyName, currentPropertyName))
				{
					return null;
				}
				values.Add(criterionValue);
			}
			
			ADM_LOGICALOPERATION_ENUM logicalOperator = node.Data.ComponentType == FilterComponentType.And
															? ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND
															: ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR;
			var criterion = new FlagsPropertyCriterion(propertyName, values)
			{
				LogicalOperator = logicalOperator
			};
			return criterion;
		}

		/// <summary>
		/// Tries to read the flags property criterion value from a node.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <returns>The flags property criterion value object; or <c>null</c> if the criterion value has unsupported structure (<paramref name="propertyName"/> is <c>null</c>).</returns>
		static FlagsPropertyCriterionValue TryReadFlagsPropertyCriterionValue(TreeNode<FilterComponent> node,
			out string propertyName)
		{
			propertyName = null;

			if (node.Data.ComponentType != FilterComponentType.And)
			{
				return null;
			}

			if (node.Children.Count == 0 || node.Children.Count > 3)
				return null;
			
			long bits = 0, mask;
			StringComparer cmp = StringComparer.OrdinalIgnoreCase;
			var childNode0 = node.Children[0];
			if (node.Children.Count == 1)
			{
				if (IsBitAndMatchFilter(childNode0, out propertyName, out bits) &&
					cmp.Equals(propertyName, AttributeNames.UserAccountControl))
				{
					// A single bitwise-AND clause means every listed flag must be set. It is
					// stored as bits with -1 as the expected-value marker, unlike the 0 and bits
					// forms below.
					return new FlagsPropertyCriterionValue((int) bits, -1);
				}
			}
			else
			{
				bool condition;
				var childNode1 = node.Children[1];
				string propertyHasValue;
				if (node.Children.Count == 2)
				{
					// The presence clause makes the "flags clear" case match only objects that
					// actually carry userAccountControl, since a missing attribute would also
					// satisfy the negation.
					if (childNode0.Data.ComponentType == FilterComponentType.Not &&
						IsBitAndMatchFilter(childNode0.Children[0], out propertyName, out bits) &&
						IsPropertyHasValueFilter(childNode1, out propertyHasValue))
					{
						condition = cmp.Equals(propertyName, propertyHasValue) && cmp.Equals(propertyName, AttributeNames.UserAccountControl);
						if (!condition)
							return null;
						// A negated bitwise-AND plus a presence test on the same attribute means
						// all listed flags must be clear, so the expected value is 0.
						return new FlagsPropertyCriterionValue((int) bits, 0);
					}
				}
				else
				{
					var childNode2 = node.Children[2];
					if (childNode0.Data.ComponentType == FilterComponentType.Not &&
						IsBitAndMatchFilter(childNode0.Children[0], out propertyName, out mask))
					{
						// Every clause must name userAccountControl; a mixed-attribute combination
						// is treated as unsupported, not as a partial match.
						condition = cmp.Equals(propertyName, AttributeNames.UserAccountControl) &&
									IsPropertyHasValueFilter(childNode1, out propertyHasValue) &&
									cmp.Equals(propertyName, propertyHasValue) &&
									cmp.Equals(propertyName, AttributeNames.UserAccountControl) &&
									IsBitAndMatchFilter(childNode2, out propertyHasValue, out bits) &&
									cmp.Equals(propertyName, propertyHasValue) &&
									cmp.Equals(propertyName, AttributeNames.UserAccountControl);

						if (!condition)
							return null;
						// The negated clause carries the flags that must be clear and the last
						// clause the flags that must be set. The first argument is every flag
						// examined and the second is the flags expected to be set. For example, a
						// negated mask of 2 and bits of 512 give (514, 512).
						return new FlagsPropertyCriterionValue((int)(mask | bits), (int)bits);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Tries to read the group type criterion from a node.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <returns>The group type criterion object; or <c>null</c> if the criterion has unsupported structure.</returns>
		static PropertySearchCriterion TryReadGroupTypeCriterion(TreeNode<FilterComponent> node)
		{
			if (node.Children.IsNullOrEmpty())
				return null;

			if (node.Data.ComponentType != FilterComponentType.Or && node.Data.ComponentType != FilterComponentType.And)
			{
				return null;
			}

			ADM_LOGICALOPERATION_ENUM logicalOperator = node.Data.ComponentType == FilterComponentType.And
															? ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND
															: ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR;
			var criterion = new GroupTypeCriterion { LogicalOperator = logicalOperator };
			for (int i = 0; i < node.Children.Count; i++)
			{
				GroupTypeCriterionValue criterionValue = TryReadGroupTypeCriterionValue(node.Children[i]);
				if (criterionValue == null)
				{
					return null;
				}
				criterion.Values.Add(criterionValue);
			}
			return criterion;
		}

		/// <summary>
		/// Tries to read the group type criterion value from a node.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <returns>The group type criterion value object; or <c>null</c> if the criterion value has unsupported structure.</returns>
		static GroupTypeCriterionValue TryReadGroupTypeCriterionValue(TreeNode<FilterComponent> node)
		{
			if (node.Data.ComponentType != FilterComponentType.And ||
				node.Children.Count == 0 ||
				node.Children.Count > 3)
			{
				return null;
			}

			GroupScopes scopes;
			if (node.Children.Count == 1)
			{
				var childNode0 = node.Children[0];
				if (IsSecurityGroupFilter(childNode0))
				{
					return new GroupTypeCriterionValue(GroupType.Security, null);
				}

				if (IsGroupScopeFilter(childNode0, out scopes))
				{
					return new GroupTypeCriterionValue(null, scopes);
				}
			}
			else
			{
				var secondNode = node.Children[1];
				if (node.Children.Count == 2)
				{
					var childNode0 = node.Children[0];
					// Security with a scope takes the security test first and the scope test
					// second; the reverse order is not recognised.
					if (IsSecurityGroupFilter(childNode0) && IsGroupScopeFilter(secondNode, out scopes))
					{
						return new GroupTypeCriterionValue(GroupType.Security, scopes);
					}

					if (IsDistributionGroupFilter(node))
					{
						return new GroupTypeCriterionValue(GroupType.Distribution, null);
					}
				}
				else
				{
					var thirdNode = node.Children[2];
					// The distribution form takes the first two children, so a scope restriction
					// can only be the third child.
					if (IsDistributionGroupFilter(node) && IsGroupScopeFilter(thirdNode, out scopes))
					{
						return new GroupTypeCriterionValue(GroupType.Distribution, scopes);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Tries to read the date time property criterion from a node.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <returns>The date time property criterion object; or <c>null</c> if the criterion has unsupported structure.</returns>
		static PropertySearchCriterion TryReadDateTimePropertyCriterion(TreeNode<FilterComponent> node)
		{
			if (node.Children.IsNullOrEmpty())
				return null;

			if (node.Data.ComponentType != FilterComponentType.Or && node.Data.ComponentType != FilterComponentType.And)
			{
				return null;
			}

			string propertyName = null;
			var values = new List<DateTimePropertyCriterionValue>(node.Children.Count);
			StringComparer cmp = StringComparer.OrdinalIgnoreCase;

			for (int i = 0; i < node.Children.Count; i++)
			{
				var child = node.Children[i];
				DateTimePropertyCriterionValue criterionValue;
				string currentPropertyName;
				// The timestamp reading is tried before the DateTime one. A node that fits both is
				// always read as timestamp.
				if ((criterionValue = TryReadDateTimePropertyCriterionTimestampValue(child, out currentPropertyName)) == null &&
					(criterionValue = TryReadDateTimePropertyCriterionDateTimeValue(child, out currentPropertyName)) == null)
				{
					return null;
				}

				// The first child fixes the attribute name, and every later child must use the
				// same name compared case-insensitively. Otherwise the whole criterion is
				// unsupported.
				if (propertyName == null)
				{
					propertyName = currentPropertyName;
				}
				if (!cmp.Equals(propertyName, currentPropertyName))
				{
					return null;
				}

				values.Add(criterionValue);
			}

			// The name is replaced only after all children have been compared. So filters on
			// lastLogonTimestamp come back as lastLogon criteria, and the two names cannot be
			// mixed across children.
			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, AttributeNames.LastLogonTimestamp))
			{
				propertyName = AttributeNames.LastLogon;
			}
			
			ADM_LOGICALOPERATION_ENUM logicalOperator = node.Data.ComponentType == FilterComponentType.And
															? ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND
															: ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR;
			var criterion = new DateTimePropertyCriterion(propertyName, values)
			{
				LogicalOperator = logicalOperator
			};
			return criterion;
		}


		/// <summary>
		/// Tries to read the date time property criterion value from a node (Timestamp format).
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <returns>The date time property criterion value object; or <c>null</c> if the criterion value has unsupported structure (<paramref name="propertyName"/> is <c>null</c>).</returns>
		static DateTimePropertyCriterionValue TryReadDateTimePropertyCriterionTimestampValue(TreeNode<FilterComponent> node,
			out string propertyName)
		{
			propertyName = null;

			if (node.Data.ComponentType == FilterComponentType.Not ||  node.Children.Count > 2)
			{
				return null;
			}

			StringComparer cmp = StringComparer.OrdinalIgnoreCase;

			// Both "never" sentinels are compared as invariant-culture strings, so "0" and the
			// decimal long.MaxValue text must match exactly apart from case.
			string zeroValueString = ((long) 0).ToString(CultureInfo.InvariantCulture);
			if (node.Data.ComponentType == FilterComponentType.Match)
			{
				// never, never token: value == 0
				if (node.Data.MatchingType != MatchingType.EqualityMatch || node.Data.Values.Length != 1)
				{
					return null;
				}
				// badPasswordTime uses 0 as its "never" value. Other timestamp attributes use
				// long.MaxValue and must be listed in TimestampAttributes to be accepted.
				if (cmp.Equals(node.Data.AttributeName, AttributeNames.BadPasswordTime))
				{
					if (!cmp.Equals(node.Data.Value, zeroValueString))
					{
						return null;
					}
					propertyName = AttributeNames.BadPasswordTime;
					return new DateTimePropertyCriterionValue(DateTimePropertyCriterionOperator.Never, 0);
				}
				string longMaxValueString = long.MaxValue.ToString(CultureInfo.InvariantCulture);
				if (!cmp.Equals(node.Data.Value, longMaxValueString))
				{
					return null;
				}
				propertyName = node.Data.AttributeName;
				if (!AttributeNames.TimestampAttributes.Contains(propertyName))
				{
					return null;
				}
				return new DateTimePropertyCriterionValue(DateTimePropertyCriterionOperator.Never, 0);
			}
			else if (node.Data.ComponentType == FilterComponentType.Or)
			{
				// account lockout time token: (|(&(!(lockoutTime=*))(lastLogon=*))(lockoutTime=0))
				// should has 2 conditions only
				if (node.Children.Count != 2)
				{
					return null;
				}

				var neverLockedOutNode = node.Children[0];
				if (neverLockedOutNode.Data.ComponentType != FilterComponentType.And ||
					neverLockedOutNode.Children.Count != 2)
				{
					return null;
				}

				string lastLogonPropName;
				if (!IsPropertyHasNotValueFilter(neverLockedOutNode.Children[0], out propertyName) ||
					!cmp.Equals(propertyName, AttributeNames.LockoutTime) ||
					!IsPropertyHasValueFilter(neverLockedOutNode.Children[1], out lastLogonPropName) ||
					!cmp.Equals(lastLogonPropName, AttributeNames.LastLogon))
				{
					return null;
				}
				var neverNode = node.Children[1];
				
				if (neverNode.Data.MatchingType != MatchingType.EqualityMatch ||
					!cmp.Equals(neverNode.Data.AttributeName, AttributeNames.LockoutTime) ||
					!cmp.Equals(neverNode.Data.Value, zeroValueString))
				{
					return null;
				}

				return new DateTimePropertyCriterionValue(DateTimePropertyCriterionOperator.Never, 0);
			}

			// should be And operation
			if (node.Children.Count != 2)
			{
				return null;
			}
			var childNode0 = node.Children[0];
			var childNode1 = node.Children[1];

			// Adaxes token
			// (&(!(lastLogonTimestamp=*))(lastLogon=0))
			if (IsPropertyHasNotValueFilter(childNode0, out propertyName) &&
				cmp.Equals(propertyName, AttributeNames.LastLogonTimestamp) &&
				childNode1.Data.MatchingType == MatchingType.EqualityMatch &&
				cmp.Equals(childNode1.Data.AttributeName, AttributeNames.LastLogon) &&
				cmp.Equals(childNode1.Data.Value, zeroValueString))
			{
				return new DateTimePropertyCriterionValue(DateTimePropertyCriterionOperator.Never, 0);
			}


			ADM_PERIODCOMPARISONOPERATOR_ENUM periodCmp;
			int periodDays, periodDays2;
			string propertyName2;
			// LaterInPast is written as value <= now and value >= now-N days. The first bound must
			// have a day offset of exactly 0 and the second a negative one. For example, offsets 0
			// and -7 give LaterInPast 7.
			if (IsPeriodTimestampOperatorFilter(childNode0, out propertyName, out periodCmp, out periodDays) &&
				periodCmp == ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN &&
				periodDays == 0 &&
				IsPeriodTimestampOperatorFilter(childNode1, out propertyName2, out periodCmp, out periodDays2) &&
				cmp.Equals(propertyName2, propertyName) &&
				periodCmp == ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_MORETHAN &&
				periodDays2 < 0)
			{
				return new DateTimePropertyCriterionValue(DateTimePropertyCriterionOperator.LaterInPast, Math.Abs(periodDays2));
			}
			else if (childNode0.Data.ComponentType == FilterComponentType.Not &&
					 childNode0.Children[0].Data.MatchingType == MatchingType.EqualityMatch &&
					 cmp.Equals(childNode0.Children[0].Data.Value, zeroValueString) &&
					 IsPeriodTimestampOperatorFilter(childNode1, out propertyName, out periodCmp, out periodDays) &&
					 cmp.Equals(propertyName, childNode0.Children[0].Data.AttributeName) &&
					 periodCmp == ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN &&
					 periodDays < 0)
			{
				return new DateTimePropertyCriterionValue(DateTimePropertyCriterionOperator.EarlierInPast,
					Math.Abs(periodDays));
			}

			return null;
		}

		/// <summary>
		/// Tries to read the date time property criterion value from a node (DateTime format).
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <returns>The date time property criterion value object; or <c>null</c> if the criterion value has unsupported structure (<paramref name="propertyName"/> is <c>null</c>).</returns>
		static DateTimePropertyCriterionValue TryReadDateTimePropertyCriterionDateTimeValue(TreeNode<FilterComponent> node,
			out string propertyName)
		{
			propertyName = null;

			if (node.Data.ComponentType == FilterComponentType.Or ||  node.Children.Count > 2)
			{
				return null;
			}

			// In the DateTime format an absent attribute means "never".
			if (node.Data.ComponentType == FilterComponentType.Not && IsPropertyHasNotValueFilter(node, out propertyName))
			{
				return new DateTimePropertyCriterionValue(DateTimePropertyCriterionOperator.Never, 0);
			}

			ADM_PERIODCOMPARISONOPERATOR_ENUM periodCmp;
			int periodDays;
			if (node.Data.ComponentType == FilterComponentType.Match)
			{
				if ((node.Data.MatchingType != MatchingType.EqualityMatch && node.Data.MatchingType != MatchingType.LessOrEqual) ||
					node.Data.Values.Length != 1)
				{
					return null;
				}
				// In the DateTime format a single value <= now-N days (negative offset) is
				// EarlierInPast. Equality matches are also let through to this check, but only
				// less-or-equal produces a period operator.
				if (IsPeriodDateTimeOperatorFilter(node, out propertyName, out periodCmp, out periodDays) &&
					periodCmp == ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN &&
					periodDays < 0)
				{
					return new DateTimePropertyCriterionValue(DateTimePropertyCriterionOperator.EarlierInPast,
						Math.Abs(periodDays));
				}

				return null;
			}

			// should be And operation
			if (node.Children.Count != 2)
			{
				return null;
			}
			var childNode0 = node.Children[0];
			var childNode1 = node.Children[1];

			StringComparer cmp = StringComparer.OrdinalIgnoreCase;
			string propName2;
			// LaterInPast in the DateTime format is value <= now together with value >= now-N
			// days, both on the same attribute.
			if (IsLessThenDateTimeNowFilter(childNode0, out propertyName) &&
				IsPeriodDateTimeOperatorFilter(childNode1, out propName2, out periodCmp, out periodDays) &&
				cmp.Equals(propName2, propertyName) &&
				periodCmp == ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_MORETHAN &&
				periodDays < 0)
			{
				return new DateTimePropertyCriterionValue(DateTimePropertyCriterionOperator.LaterInPast,
					Math.Abs(periodDays));
			}

			return null;
		}

		/// <summary>
		/// Tries to read the property-operator-value criterion from a node.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="schema">The LDAP server schema object.</param>
		/// <returns>The property-operator-value criterion object; or <c>null</c> if the criterion has unsupported structure.</returns>
		static PropertySearchCriterion TryReadPropertyOperatorValueCriterion(TreeNode<FilterComponent> node, INtdsServiceSchema schema)
		{
			// Virtual search attributes are checked first because their bitwise form on
			// userAccountControl would otherwise be rejected as an ExtensibleMatch.
			var vaCriterion = TryReadVirtualAttributeCriterion(node);
			if (vaCriterion != null)
			{
				return vaCriterion;
			}

			string propertyName = null;
			// A single presence test, or its negation, becomes NOTEMPTY or EMPTY. Any other single
			// match is left to the caller's other readers.
			if (node.Data.ComponentType == FilterComponentType.Match || node.Data.ComponentType == FilterComponentType.Not)
			{
				if (IsPropertyHasValueFilter(node, out propertyName))
				{
					return new PropertyOperatorValueCriterion(propertyName,
															  ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY);
				}
				if (IsPropertyHasNotValueFilter(node, out propertyName))
				{
					return new PropertyOperatorValueCriterion(propertyName,
															  ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY);
				}
				return null;
			}

			// A NOT here has already been handled above. An AND or OR with no children is
			// unsupported.
			if (node.Data.ComponentType == FilterComponentType.Not || node.Children.Count == 0)
			{
				return null;
			}

			// The sentinel -1 marks "no operator seen yet". The first child sets the operator and
			// every later child must use the same one.
			const ADM_COMPARISONOPERATOR_ENUM undefinedOperator = (ADM_COMPARISONOPERATOR_ENUM)(-1);

			ADM_COMPARISONOPERATOR_ENUM comparisonOperator = undefinedOperator;
			var cmpOperator2 = comparisonOperator;
			StringComparer cmp = StringComparer.OrdinalIgnoreCase;
			object[] values = new object[node.Children.Count];
			for (int i = 0; i < node.Children.Count; i++)
			{
				string currentPropertyName;
				ADM_COMPARISONOPERATOR_ENUM currentComparisonOperator;
				string stringValue;
				if (!TryReadPropertyOperatorValueCriterionValue(node.Children[i], out currentPropertyName,
																out currentComparisonOperator, out stringValue))
				{
					return null;
				}
				if (propertyName == null)
				{
					propertyName = currentPropertyName;
				}
				if (!cmp.Equals(propertyName, currentPropertyName))
				{
					return null;
				}
				if (cmpOperator2 == undefinedOperator)
				{
					cmpOperator2 = currentComparisonOperator;
				}
				if (cmpOperator2 != currentComparisonOperator)
				{
					return null;
				}
				// Every value is converted with the first child's attribute name, which the check
				// above has already made the same for all children.
				values[i] = ConvertStringToValue(propertyName, stringValue, schema);
			}

			ADM_LOGICALOPERATION_ENUM logicalOperator = node.Data.ComponentType == FilterComponentType.And
															? ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND
															: ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR;

			return new PropertyOperatorValueCriterion(propertyName, cmpOperator2, values)
			{
				LogicalOperator = logicalOperator
			};
		}

		/// <summary>
		/// Tries to read the virtual attribute criterion from a node.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <returns>The virtual attribute criterion object; or <c>null</c> if the criterion has unsupported structure.</returns>
		static PropertySearchCriterion TryReadVirtualAttributeCriterion(TreeNode<FilterComponent> node)
		{
			bool conditionSign = true;
			// An outer NOT flips the boolean the criterion compares to, so a negated flag test
			// reads as "equal to false".
			if (node.Data.ComponentType == FilterComponentType.Not)
			{
				conditionSign = false;
				node = node.Children[0];
			}

			StringComparer comparer = StringComparer.OrdinalIgnoreCase;
			if (node.Data.ComponentType == FilterComponentType.Match)
			{
				var filterComponent = node.Data;
				if (!comparer.Equals(filterComponent.AttributeName, AttributeNames.UserAccountControl) ||
					String.IsNullOrEmpty(filterComponent.MatchingRule) ||
					!comparer.Equals(filterComponent.MatchingRule, "1.2.840.113556.1.4.803"))
				{
					return null;
				}
				if (filterComponent.Values.Length != 1)
				{
					return null;
				}

				// Only the five listed flags map to a virtual attribute. Any other value gives a
				// null token and the node is not read here.
				ADS_USER_FLAG_ENUM uacFlag = (ADS_USER_FLAG_ENUM)int.Parse(filterComponent.Value, CultureInfo.InvariantCulture);
				string token = null;
				switch (uacFlag)
				{
				case ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE:
					token = "adm-SearchAttrAccountDisabled";
					break;
				case ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD:
					token = "adm-SearchAttrPasswordNeverExpires";
					break;
				case ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD:
					token = "adm-SearchAttrPasswordNotRequired";
					break;
				case ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED:
					token = "adm-SearchAttrReversiblePasswordEncryption";
					break;
				case ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED:
					token = "adm-SearchAttrSmartCardRequired";
					break;
				}
				if (String.IsNullOrEmpty(token))
				{
					return null;
				}
				return new PropertyOperatorValueCriterion(token, ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL,
					new object[] { conditionSign });
			}
			
			if (node.Data.ComponentType == FilterComponentType.And)
			{
				if (node.Children.Count != 2)
				{
					return null;
				}
				var childNode0 = node.Children[0];
				if (childNode0.Data.ComponentType != FilterComponentType.Not)
				{
					return null;
				}
				childNode0 = childNode0.Children[0];
				if (childNode0.Data.ComponentType != FilterComponentType.Match ||
					!comparer.Equals(childNode0.Data.AttributeName, AttributeNames.UserAccountControl) ||
					!comparer.Equals(childNode0.Data.MatchingRule, "1.2.840.113556.1.4.803"))
				{
					return null;
				}
				// "Must change password at logon" is password-can-expire together with pwdLastSet
				// equal to "0".
				if (int.Parse(childNode0.Data.Value, CultureInfo.InvariantCulture) != (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD)
				{
					return null;
				}

				var childNode1 = node.Children[1];
				if (childNode1.Data.ComponentType != FilterComponentType.Match ||
					!comparer.Equals(childNode1.Data.AttributeName, AttributeNames.PwdLastSet) ||
					childNode1.Data.Values.Length != 1 ||
					!comparer.Equals(childNode1.Data.Value, "0"))
				{
					return null;
				}
				return new PropertyOperatorValueCriterion("adm-SearchAttrChangePasswordAtLogon",
					ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL, new object[] { conditionSign });
			}

			return null;
		}

		/// <summary>
		/// Tries to read the property-operator-value criterion value from a node.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <param name="comparisonOperator">An operator used to compare the attribute/property value with the specified value.</param>
		/// <param name="value">The sting representation of the attribute/property value.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node"/> has supported structure; otherwise, <c>false</c>.
		/// </returns>
		static bool TryReadPropertyOperatorValueCriterionValue(TreeNode<FilterComponent> node, out string propertyName,
			out ADM_COMPARISONOPERATOR_ENUM comparisonOperator, out string value)
		{
			propertyName = null;
			comparisonOperator = (ADM_COMPARISONOPERATOR_ENUM)(-1);
			value = null;

			// The logon-hours "anytime" pattern is an OR, so it must be checked before the rule
			// below that accepts only Match and Not nodes.
			if (TryReadPropertyOperatorValueLogonHoursAnytimeValue(node, out propertyName, out comparisonOperator, out value))
				return true;

			FilterComponent filterComponent = node.Data;
			if (filterComponent.ComponentType != FilterComponentType.Match &&
				filterComponent.ComponentType != FilterComponentType.Not)
			{
				return false;
			}

			bool isNot = false;
			if (filterComponent.ComponentType == FilterComponentType.Not)
			{
				isNot = true;
				if (node.Children.Count != 1 || node.Children[0].Data.ComponentType != FilterComponentType.Match)
				{
					return false;
				}
				filterComponent = node.Children[0].Data;
			}

			if (!filterComponent.MatchingType.HasValue)
			{
				return false;
			}
			propertyName = filterComponent.AttributeName;
			switch (filterComponent.MatchingType.Value)
			{
			case MatchingType.EqualityMatch:
				// Equality, greater-or-equal and less-or-equal must each carry one value. Only
				// equality may be negated, which gives NOTEQUAL.
				if (filterComponent.Values.Length > 1)
				{
					return false;
				}
				comparisonOperator = isNot
										? ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL
										: ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL;
				value = filterComponent.Value;
				break;
			case MatchingType.GreaterOrEqual:
				if (isNot)
				{
					return false;
				}
				if (filterComponent.Values.Length > 1)
				{
					return false;
				}
				comparisonOperator = ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_GREATEROREQUAL;
				value = filterComponent.Value;
				break;
			case MatchingType.LessOrEqual:
				if (isNot)
				{
					return false;
				}
				if (filterComponent.Values.Length > 1)
				{
					return false;
				}
				comparisonOperator = ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_LESSOREQUAL;
				value = filterComponent.Value;
				break;
			case MatchingType.ApproximateMatch:
				// Approximate, extensible and presence matches have no plain-comparison form here;
				// presence is handled by the caller as EMPTY or NOTEMPTY.
				return false;
			case MatchingType.ExtensibleMatch:
				return false;
			case MatchingType.Substring:
				// Substring values are split at the asterisks. Two parts mean the text begins or
				// ends with a value; three parts with empty outer parts mean it contains the
				// middle value.
				if (filterComponent.Values.Length < 2 || filterComponent.Values.Length > 3)
				{
					return false;
				}
				if (filterComponent.Values.Length == 2)
				{
					// begins with
					string val0 = filterComponent.Values[0];
					string val1 = filterComponent.Values[1];
					// A pattern with both a beginning and an ending part cannot be shown as one
					// operator and is rejected.
					if (!String.IsNullOrEmpty(val0) && !String.IsNullOrEmpty(val1))
					{
						return false;
					}
					if (!String.IsNullOrEmpty(val0))
					{
						comparisonOperator = isNot
												? ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTSTARTWITH
												: ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_STARTWITH;
						value = val0;
					}
					// ends with
					else if (!String.IsNullOrEmpty(val1))
					{
						comparisonOperator = isNot
												? ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTENDWITH
												: ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_ENDWITH;
						value = val1;
					}
				}
				// contains
				if (filterComponent.Values.Length == 3)
				{
					string val0 = filterComponent.Values[0];
					string val2 = filterComponent.Values[2];
					if (!String.IsNullOrEmpty(val0) || !String.IsNullOrEmpty(val2))
					{
						return false;
					}

					comparisonOperator = isNot
											? ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTCONTAIN
											: ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_CONTAIN;

					value = filterComponent.Values[1];
				}
				break;
			case MatchingType.Present:
				return false;
			default:
				// An unknown matching type throws, and the caller's catch turns the throw into an
				// unsupported result.
				throw new InvalidOperationException();
			}
			return true;
		}

		/// <summary>
		/// Tries to read the property-operator-value criterion value from a node (Logon-Hours = "Anytime" data).
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <param name="comparisonOperator">An operator used to compare the attribute/property value with the specified value.</param>
		/// <param name="value">The sting representation of the attribute/property value.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> has logon hours "Anytime" data format; otherwise, <c>false</c>.
		/// </returns>
		static bool TryReadPropertyOperatorValueLogonHoursAnytimeValue(TreeNode<FilterComponent> node, out string propertyName,
			out ADM_COMPARISONOPERATOR_ENUM comparisonOperator, out string value)
		{
			propertyName = null;
			comparisonOperator = (ADM_COMPARISONOPERATOR_ENUM)(-1);
			value = null;

			if (node.Data.ComponentType != FilterComponentType.Or && node.Data.ComponentType != FilterComponentType.Not)
				return false;

			bool equalOperator = true;
			// The pattern is "value equals anytime OR the attribute is missing". Wrapping it in
			// NOT turns it into NOTEQUAL, and the bare OR is EQUAL.
			if (node.Data.ComponentType == FilterComponentType.Not)
			{
				equalOperator = false;
				if (node.Children.Count != 1 || node.Children[0].Data.ComponentType != FilterComponentType.Or)
					return false;

				node = node.Children[0];
			}

			if (node.Children.Count != 2)
				return false;
			var childNode0 = node.Children[0];
			var childNode1 = node.Children[1];

			StringComparer comparer = StringComparer.OrdinalIgnoreCase;
			if (!comparer.Equals(childNode0.Data.AttributeName, AttributeNames.LogonHours) ||
				childNode0.Data.ComponentType != FilterComponentType.Match ||
				childNode0.Data.MatchingType != MatchingType.EqualityMatch ||
				!comparer.Equals(childNode0.Data.Value, logonHoursLdapAnytimeValue))
			{
				return false;
			}
			if (childNode1.Data.ComponentType != FilterComponentType.Not ||
				childNode1.Children.Count != 1 ||
				!comparer.Equals(childNode1.Children[0].Data.AttributeName, AttributeNames.LogonHours) ||
				childNode1.Children[0].Data.ComponentType != FilterComponentType.Match ||
				childNode1.Children[0].Data.MatchingType != MatchingType.Present)
			{
				return false;
			}

			propertyName = AttributeNames.LogonHours;
			comparisonOperator = equalOperator
									? ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL
									: ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL;
			value = logonHoursLdapAnytimeValue;
			return true;
		}

		#endregion Criteria readers

		/// <summary>
		/// Converts a string value to a value of the native type for the specified property.
		/// </summary>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <param name="stringValue">The string value.</param>
		/// <param name="schema">The LDAP server schema object.</param>
		/// <returns>The native property value.</returns>
		static object ConvertStringToValue(string propertyName, string stringValue, INtdsServiceSchema schema)
		{
			if (stringValue == null)
			{
				return null;
			}
			// The escaped-NUL placeholder stands for an empty value and is returned as null before
			// any unescaping.
			if (StringComparer.OrdinalIgnoreCase.Equals(stringValue, emptyValueReplacement))
			{
				return null;
			}
			// Values are unescaped before schema conversion so converters see the literal text,
			// not LDAP filter escapes.
			stringValue = Transform.UnescapeLdapFilterValue(stringValue, true);

			ReadOnlyCollection<NtdsAttributeType> atts = schema.GetAttributeTypesByName(propertyName);
			if (atts.Count != 0)
			{
				NtdsSyntax syntax0 = atts[0].NtdsAttributeSyntax.NtdsSyntax;
				// Security identifier values are kept as unescaped strings, not converted to
				// bytes.
				if (syntax0 == NtdsSyntax.SecurityIdentifier)
				{
					return stringValue;
				}
				if (syntax0 == NtdsSyntax.OctetString ||
					syntax0 == NtdsSyntax.ReplicaLink)
				{
					byte[] bytes;
					// If the hex parse fails for binary syntaxes, control falls through to the
					// general converter below.
					if (Transform.TryParseRfc2254HexString(stringValue, out bytes))
					{
						return bytes;
					}
				}
				if (syntax0 == NtdsSyntax.GeneralizedTime ||
					syntax0 == NtdsSyntax.UniversalCoordinatedTime)
				{
					DateTime dateTime;
					// If the time parse fails, the value is also handed to the general converter.
					if (Transform.TryParseUtcTime(stringValue, out dateTime))
					{
						return dateTime;
					}
				}

				NtdsSyntax realSyntax = atts[0].NtdsAttributeSyntax.NtdsSyntax;
				PropertyValueConverter converter = PropertyValueConverter.GetConverter(propertyName, realSyntax);
				try
				{
					object realValue = converter.ConvertFromLdapSyntax(stringValue);
					string stringRealValue = realValue as string;
					if (stringRealValue != null)
					{
						// A doubled percent sign is collapsed to one because a single % starts a
						// value reference such as %adm-CurrentDateTime%.
						stringRealValue = stringRealValue.Replace("%%", "%");
						realValue = stringRealValue;
					}
					return realValue;
				}
				catch
				{
				}
			}

			// This path is also taken for attributes the schema does not know, so unknown names
			// still produce a string value.
			stringValue = stringValue.Replace("%%", "%");
			return stringValue;
		}

		#region Common filter checkers

		/// <summary>
		/// Tests whether a node is a filter to check whether account is permanent or has an expiration in future.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node"/> is a filter to check whether account is permanent or has an expiration in future; otherwise, <c>false</c>.
		/// </returns>
		static bool IsAccountNeverExpiredFilter(TreeNode<FilterComponent> node)
		{
			// (|(accountExpires=9223372036854775807)(accountExpires=0))
			if (node.Data.ComponentType != FilterComponentType.Or || node.Children.Count != 2)
				return false;
			var childNode0 = node.Children[0];
			var childNode1 = node.Children[1];

			StringComparer cmp = StringComparer.OrdinalIgnoreCase;
			if (!cmp.Equals(childNode0.Data.AttributeName, AttributeNames.AccountExpires) ||
				!cmp.Equals(childNode1.Data.AttributeName, AttributeNames.AccountExpires) ||
				childNode0.Data.MatchingType != MatchingType.EqualityMatch ||
				childNode1.Data.MatchingType != MatchingType.EqualityMatch)
			{
				return false;
			}
			if (childNode0.Data.Values.Length != 1 || childNode1.Data.Values.Length != 1)
			{
				return false;
			}

			string longMaxValueString = long.MaxValue.ToString(CultureInfo.InvariantCulture);
			string zeroValueString = ((long)0).ToString(CultureInfo.InvariantCulture);
			if (!cmp.Equals(childNode0.Data.Value, longMaxValueString) || !cmp.Equals(childNode1.Data.Value, zeroValueString))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether account has an expiration in future.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> is a filter to check whether account has an expiration in future; otherwise, <c>false</c>.
		/// </returns>
		static bool IsAccountNotNeverExpiredFilter(TreeNode<FilterComponent> node)
		{
			// (!(|(accountExpires=9223372036854775807)(accountExpires=0)))
			if (node.Data.ComponentType != FilterComponentType.Not)
				return false;
			return IsAccountNeverExpiredFilter(node.Children[0]);
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether group is a security group.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> is a filter to check whether group is a security group; otherwise, <c>false</c>.
		/// </returns>
		static bool IsSecurityGroupFilter(TreeNode<FilterComponent> node)
		{
			// (groupType:1.2.840.113556.1.4.803:=-2147483648)
			StringComparer cmp = StringComparer.OrdinalIgnoreCase;
			string propertyName;
			long bits;
			if (!IsBitAndMatchFilter(node, out propertyName, out bits) ||
				!cmp.Equals(propertyName, AttributeNames.GroupType) ||
				bits != unchecked ((int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether group is a distribution group.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> is a filter to check whether group is a distribution group; otherwise, <c>false</c>.
		/// </returns>
		static bool IsDistributionGroupFilter(TreeNode<FilterComponent> node)
		{
			// (&(!(groupType:1.2.840.113556.1.4.803:=-2147483648))(groupType=*))
			StringComparer comparer = StringComparer.OrdinalIgnoreCase;
			if (node.Children.Count < 2)
				return false;

			var childNode0 = node.Children[0];
			// A distribution group is read as "security bit not set, and groupType present". The
			// presence test keeps objects without groupType from matching the negation.
			if (childNode0.Data.ComponentType != FilterComponentType.Not || !IsSecurityGroupFilter(childNode0.Children[0]))
				return false;
			
			string propName2;
			if (!IsPropertyHasValueFilter(node.Children[1], out propName2) || !comparer.Equals(propName2, AttributeNames.GroupType))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether group has any of specified scopes.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="scopes">The scope flags that represent group scopes selected in the filter node.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> is a filter to check whether group has any of specified scopes; otherwise, <c>false</c>.
		/// </returns>
		static bool IsGroupScopeFilter(TreeNode<FilterComponent> node, out GroupScopes scopes)
		{
			// (groupType:1.2.840.113556.1.4.804:=6)
			scopes = GroupScopes.None;
			StringComparer cmp = StringComparer.OrdinalIgnoreCase;
			string propertyName;
			long bits;
			// Bitwise OR means "any of these scopes", so several scope bits in one value are read
			// as a set of alternatives. A value of 0 selects nothing and is rejected.
			if (!IsBitOrMatchFilter(node, out propertyName, out bits) ||
				!cmp.Equals(propertyName, AttributeNames.GroupType) ||
				bits == 0)
			{
				return false;
			}

			// Each recognised scope bit is added to the scopes and then cleared from bits. Any bit
			// left afterwards, or no recognised bit at all, makes the filter unsupported.
			if ((bits & (unchecked((int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP))) != 0)
			{
				scopes |= GroupScopes.Local;
				bits &= ~unchecked((int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP);
			}
			if ((bits & (unchecked((int) ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP))) != 0)
			{
				scopes |= GroupScopes.Global;
				bits &= ~unchecked((int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP);
			}
			if ((bits & (unchecked((int) ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP))) != 0)
			{
				scopes |= GroupScopes.Universal;
				bits &= ~unchecked((int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP);
			}
			if (scopes == GroupScopes.None || bits != 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether time value is greater than or equal to current time.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> is a filter to check whether time value is greater than or equal to current time; otherwise, <c>false</c>.
		/// </returns>
		static bool IsGreaterThenTimestampNowFilter(TreeNode<FilterComponent> node, out string propertyName)
		{
			bool isGreater;
			if (!IsGreaterOrLessThenTimestampNowFilter(node, out propertyName, out isGreater))
				return false;

			return isGreater;
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether time value is less than or equal to current time.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> is a filter to check whether time value is less than or equal to current time; otherwise, <c>false</c>.
		/// </returns>
		static bool IsLessThenTimestampNowFilter(TreeNode<FilterComponent> node, out string propertyName)
		{
			bool isGreater;
			if (!IsGreaterOrLessThenTimestampNowFilter(node, out propertyName, out isGreater))
				return false;

			return !isGreater;
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether time value is greater than or equal to or less than or equal to current time.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <param name="isGreater"><c>true</c> if check is for value greater than or equal to current time; <c>false</c> if check is for value less than or equal to current time.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> is a filter to check whether time value is greater than or equal to or less than or equal to current time; otherwise, <c>false</c>.
		/// </returns>
		static bool IsGreaterOrLessThenTimestampNowFilter(TreeNode<FilterComponent> node, out string propertyName,
			out bool isGreater)
		{
			return IsGreaterOrLessThenNowFilter(node, nowTimestampValueReference, out propertyName, out isGreater);
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether DateTime value is less than or equal to current time.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> is a filter to check whether DateTime value is less than or equal to current time; otherwise, <c>false</c>.
		/// </returns>
		static bool IsLessThenDateTimeNowFilter(TreeNode<FilterComponent> node, out string propertyName)
		{
			bool isGreater;
			if (!IsGreaterOrLessThenDateTimeNowFilter(node, out propertyName, out isGreater))
				return false;

			return !isGreater;
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether DateTime value is greater than or equal to or less than or equal to current time.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <param name="isGreater"><c>true</c> if check is for value greater than or equal to current time; <c>false</c> if check is for value less than or equal to current time.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> is a filter to check whether DateTime value is greater than or equal to or less than or equal to current time; otherwise, <c>false</c>.
		/// </returns>
		static bool IsGreaterOrLessThenDateTimeNowFilter(TreeNode<FilterComponent> node, out string propertyName,
			out bool isGreater)
		{
			return IsGreaterOrLessThenNowFilter(node, nowDateTimeValueReference, out propertyName, out isGreater);
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether a value is greater than or equal to or less than or equal to current time.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="nowValueReference">Indicates a reference (a constant string) to the current datetime in specific format.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <param name="isGreater"><c>true</c> if check is for value greater than or equal to current time; <c>false</c> if check is for value less than or equal to current time.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> is a filter to check whether value is greater than or equal to or less than or equal to current time; otherwise, <c>false</c>.
		/// </returns>
		static bool IsGreaterOrLessThenNowFilter(TreeNode<FilterComponent> node, string nowValueReference,
			out string propertyName, out bool isGreater)
		{
			propertyName = null;
			isGreater = false;

			if (node.Data.ComponentType != FilterComponentType.Match)
				return false;

			if (node.Data.MatchingType != MatchingType.GreaterOrEqual &&
				node.Data.MatchingType != MatchingType.LessOrEqual)
			{
				return false;
			}

			StringComparer cmp = StringComparer.OrdinalIgnoreCase;
			// The value must be exactly the current-time reference for the chosen format. Adding a
			// day offset turns the node into a period filter, which this check does not accept.
			if (!cmp.Equals(node.Data.Value, nowValueReference))
			{
				return false;
			}
			propertyName = node.Data.AttributeName;

			// Only >= and <= reach this point, so isGreater fully decides the direction.
			isGreater = node.Data.MatchingType == MatchingType.GreaterOrEqual;
			return true;
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether attribute/property is not empty.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> is a filter to check whether attribute/property is not empty; otherwise, <c>false</c>.
		/// </returns>
		static bool IsPropertyHasValueFilter(TreeNode<FilterComponent> node, out string propertyName)
		{
			propertyName = null;
			if (node.Data.MatchingType != MatchingType.Present)
				return false;
			propertyName = node.Data.AttributeName;
			return true;
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether attribute/property is empty.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> is a filter to check whether attribute/property is empty; otherwise, <c>false</c>.
		/// </returns>
		static bool IsPropertyHasNotValueFilter(TreeNode<FilterComponent> node, out string propertyName)
		{
			propertyName = null;
			if (node.Data.ComponentType != FilterComponentType.Not)
				return false;
			// This assumes the NOT node has a child; a malformed node throws, and the callers'
			// try/catch handles it.
			return IsPropertyHasValueFilter(node.Children[0], out propertyName);
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether DateTime/TimestampTime value is late or early than before and determines intervals.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <param name="periodOperator">Indicates whether the value is greater or less than a past DateTimeValue.</param>
		/// <param name="periodDays">The DateTime interval</param>
		/// <returns>
		///   <c>true</c> if <paramref name="node" /> is a filter to check whether DateTime/TimestampTime value is late or early than before and determines intervals; otherwise, <c>false</c>.
		/// </returns>
		static bool IsPeriodTimestampOperatorFilter(TreeNode<FilterComponent> node, out string propertyName,
			out ADM_PERIODCOMPARISONOPERATOR_ENUM periodOperator, out int periodDays)
		{
			return IsPeriodOperatorFilter(node, periodTimestampStartPart, periodTimestampEndPart, out propertyName,
				out periodOperator, out periodDays);
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether DateTime value is late or early than before and determines intervals.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <param name="periodOperator">Indicates whether the value is greater or less than a past DateTimeValue.</param>
		/// <param name="periodDays">The DateTime interval</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> is a filter to check whether DateTime value is late or early than before and determines intervals; otherwise, <c>false</c>.
		/// </returns>
		static bool IsPeriodDateTimeOperatorFilter(TreeNode<FilterComponent> node, out string propertyName,
			out ADM_PERIODCOMPARISONOPERATOR_ENUM periodOperator, out int periodDays)
		{
			return IsPeriodOperatorFilter(node, periodDateTimeStartPart, periodDateTimeEndPart, out propertyName,
				out periodOperator, out periodDays);
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether DateTime/TimestampTime value is late or early than before and determines intervals.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="periodStartPart">The start part of the period value reference.</param>
		/// <param name="periodEndPart">The end part of the period value reference.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <param name="periodOperator">Indicates whether the value is greater or less than a past DateTimeValue.</param>
		/// <param name="periodDays">The DateTime interval.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> is a filter to check whether DateTime/TimestampTime value is late or early than before and determines intervals; otherwise, <c>false</c>.
		/// </returns>
		static bool IsPeriodOperatorFilter(TreeNode<FilterComponent> node, string periodStartPart, string periodEndPart,
			out string propertyName, out ADM_PERIODCOMPARISONOPERATOR_ENUM periodOperator, out int periodDays)
		{
			propertyName = null;
			periodOperator = ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN;
			periodDays = 0;

			if (node.Data.ComponentType != FilterComponentType.Match)
				return false;

			if (node.Data.MatchingType != MatchingType.GreaterOrEqual && node.Data.MatchingType != MatchingType.LessOrEqual)
				return false;

			string val;
			if (!node.Data.Value.StartsWith(periodStartPart, StringComparison.OrdinalIgnoreCase) ||
				!node.Data.Value.EndsWith(periodEndPart, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			propertyName = node.Data.AttributeName;
			// greater or equal = more than
			periodOperator = node.Data.MatchingType ==
							 MatchingType.GreaterOrEqual
								 ? ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_MORETHAN
								 : ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN;
			// The day count sits between the fixed start and end parts of the value reference. For
			// example, "%adm-CurrentDateTime:format[timestamp],-30d%" is trimmed to "-30" and
			// parsed as -30. A negative count points into the past and a positive one into the
			// future.
			val = node.Data.Value.Substring(periodStartPart.Length);
			val = val.Substring(0, val.Length - periodEndPart.Length);
			// int.Parse throws on anything that is not an integer. Callers rely on the try/catch
			// in GetCriteria to turn that into an unsupported-filter result.
			periodDays = int.Parse(val, CultureInfo.InvariantCulture);
			return true;
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether attribute/property value fits a criterion with bitwise 'AND' operator.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <param name="bits">The bit flags that are used for the matching criterion.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" />is a filter to check whether attribute/property value fits a criterion with bitwise 'AND' operator; otherwise, <c>false</c>.
		/// </returns>
		static bool IsBitAndMatchFilter(TreeNode<FilterComponent> node, out string propertyName, out long bits)
		{
			return IsBitMatchFilter(node, "1.2.840.113556.1.4.803", out propertyName, out bits);
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether attribute/property value fits a criterion with bitwise 'OR' operator.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <param name="bits">The bit flags that are used for the matching criterion.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" />is a filter to check whether attribute/property value fits a criterion with bitwise 'OR' operator; otherwise, <c>false</c>.
		/// </returns>
		static bool IsBitOrMatchFilter(TreeNode<FilterComponent> node, out string propertyName, out long bits)
		{
			return IsBitMatchFilter(node, "1.2.840.113556.1.4.804", out propertyName, out bits);
		}

		/// <summary>
		/// Tests whether a node is a filter to check whether attribute/property value fits a specified matching rule criterion.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <param name="matchingRule">The matching rule.</param>
		/// <param name="propertyName">The name of the attribute/property.</param>
		/// <param name="bits">The bit flags that are used for the matching criterion.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="node" /> is a filter to check whether attribute/property value fits a specified matching rule criterion; otherwise, <c>false</c>.
		/// </returns>
		static bool IsBitMatchFilter(TreeNode<FilterComponent> node, string matchingRule, out string propertyName,
			out long bits)
		{
			bits = 0;
			propertyName = null;

			StringComparer cmp = StringComparer.OrdinalIgnoreCase;
			if (node.Data.ComponentType != FilterComponentType.Match ||  node.Data.MatchingType != MatchingType.ExtensibleMatch)
			{
				return false;
			}
			// The matching rule is compared case-insensitively. The two callers pass the
			// bitwise-AND and bitwise-OR rule identifiers.
			if (String.IsNullOrEmpty(node.Data.MatchingRule) || !cmp.Equals(node.Data.MatchingRule, matchingRule))
			{
				return false;
			}

			// The value must be a decimal integer. Non-numeric text throws and is caught higher
			// up.
			bits = long.Parse(node.Data.Value, CultureInfo.InvariantCulture);
			propertyName = node.Data.AttributeName;
			return true;
		}

		/// <summary>
		/// Gets the search object types from a node.
		/// </summary>
		/// <param name="node">The filter node.</param>
		/// <returns>The objects types array.</returns>
		static string[] GetObjectTypes(TreeNode<FilterComponent> node)
		{
			if (node.Data.ComponentType != FilterComponentType.Or)
			{
				return null;
			}
			try
			{
				int count = node.Children.Count;
				if (count == 1)
				{
					// search for user, computer, group
					string type = GetObjectType(node.Children[0]);
					if (String.IsNullOrEmpty(type))
					{
						return null;
					}
					return new[] { type };
				}
				// A count of 0 gives an empty, non-null array, so an empty OR counts as a type
				// list.
				string[] types = new string[count];
				for (int i = 0; i < count; i++)
				{
					string type = GetObjectType(node.Children[i]);
					if (String.IsNullOrEmpty(type))
					{
						return null;
					}
					types[i] = type;
				}
				return types;
			}
			catch
			{
				return null;
			}
		}

		static string GetObjectType(TreeNode<FilterComponent> node)
		{
			string[] validCategories = { "user", "contact", "group", "computer", "adm-LinkedMailbox", "adm-RoomMailbox", "adm-EquipmentMailbox" };

			FilterComponent component = node.Data;
			if (component.ComponentType != FilterComponentType.Match && component.ComponentType != FilterComponentType.And)
			{
				return null;
			}
			if (component.ComponentType == FilterComponentType.Match)
			{
				if (component.MatchingType != MatchingType.EqualityMatch)
				{
					return null;
				}

				StringComparer cmp = StringComparer.OrdinalIgnoreCase;
				if (cmp.Equals(component.AttributeName, AttributeNames.ObjectCategory))
				{
					string value = component.Value;
					if (!validCategories.IsContains(value, cmp))
					{
						return null;
					}
					// A plain objectCategory equality for user or contact is rejected. These two
					// types are accepted only in the compound AND forms checked below.
					if (new[] { "user", "contact" }.IsContains(value, cmp))
					{
						return null;
					}
					return value;
				}
				return null;
			}

			// Compound type filters must have exactly two parts, the same shape IsUserOnlyFilter
			// and IsContactTypeFilter require.
			if (node.Children.Count != 2)
			{
				return null;
			}
			if (IsUserOnlyFilter(node))
			{
				return "user";
			}
			if (IsContactTypeFilter(node))
			{
				return "contact";
			}
			return null;
		}

		static bool IsUserOnlyFilter(TreeNode<FilterComponent> node)
		{
			if (node.Data.ComponentType != FilterComponentType.And || node.Children.Count != 2)
				return false;

			var subnode = node.Children[0];
			var subnode2 = node.Children[1];

			if (!IsUserTypeFilter(subnode.Data))
			{
				return false;
			}

			if (subnode2.Data.ComponentType != FilterComponentType.Or || subnode2.Children.Count != 2)
			{
				return false;
			}

			StringComparer cmp = StringComparer.OrdinalIgnoreCase;
			string propertyName;
			// no recipient type details set
			if (!IsPropertyHasNotValueFilter(subnode2.Children[0], out propertyName) || !cmp.Equals(propertyName, AttributeNames.MsExchRecipientTypeDetails))
			{
				return false;
			}
			// or a recipient type other than the mailbox types
			long bits;
			if (subnode2.Children[1].Data.ComponentType != FilterComponentType.Not  ||
				!IsBitOrMatchFilter(subnode2.Children[1].Children[0], out propertyName, out bits) ||
				!cmp.Equals(propertyName, AttributeNames.MsExchRecipientTypeDetails) ||
				bits != 7241860145202L)
			{
				return false;
			}

			return true;
		}

		static bool IsUserTypeFilter(FilterComponent filterComponent)
		{
			if (filterComponent.ComponentType != FilterComponentType.Match)
			{
				return false;
			}
			if (filterComponent.MatchingType != MatchingType.EqualityMatch)
			{
				return false;
			}

			StringComparer cmp = StringComparer.OrdinalIgnoreCase;
			if (!cmp.Equals(filterComponent.AttributeName, AttributeNames.SamAccountType) ||
				!cmp.Equals(filterComponent.Value, "805306368"))
			{
				return false;
			}
			return true;
		}

		static bool IsContactTypeFilter(TreeNode<FilterComponent> node)
		{
			if (node.Data.ComponentType != FilterComponentType.And || node.Children.Count != 2)
				return false;

			FilterComponent filterComponent = node.Children[0].Data;
			FilterComponent filterComponent2 = node.Children[1].Data;
			
			if (filterComponent.ComponentType != FilterComponentType.Match)
			{
				return false;
			}
			if (filterComponent.MatchingType != MatchingType.EqualityMatch)
			{
				return false;
			}

			StringComparer cmp = StringComparer.OrdinalIgnoreCase;
			if (!cmp.Equals(filterComponent.AttributeName, AttributeNames.ObjectCategory) ||
				!cmp.Equals(filterComponent.Value, "contact"))
			{
				return false;
			}
			// Both objectCategory and objectClass must equal contact for the node to count as the
			// contact type.
			if (filterComponent2.ComponentType != FilterComponentType.Match)
			{
				return false;
			}
			if (filterComponent2.MatchingType != MatchingType.EqualityMatch)
			{
				return false;
			}
			if (!cmp.Equals(filterComponent2.AttributeName, "objectClass") ||
				!cmp.Equals(filterComponent2.Value, "contact"))
			{
				return false;
			}
			return true;
		}

		#endregion Common filter checkers
	}
}
