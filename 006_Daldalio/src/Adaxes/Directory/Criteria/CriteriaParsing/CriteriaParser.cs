/*
 * Converts an LDAP filter string into a Criteria object. Parse turns the text into a tree with
 * LdapFilterParser and copies it into a tree of LdapFilterComponentInfo nodes, passing each node
 * through GroupTypeDetector.PrepareFilter first. It then tries GlobalPatternDetector on the whole
 * tree before walking it recursively. At each And, Or, Not or Match node, pattern detectors are
 * tried in a fixed order, and the first non-null result is used. Otherwise the children that are
 * still unflagged by IsProcessed are parsed and joined, and Not nodes are negated by De Morgan's
 * rules. ParseSafe falls back to keeping the raw filter text as an advanced item.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing
{
	public static class CriteriaParser
	{
		/// <summary>
		/// Maps each comparison operator to its logical complement for pushing a NOT down onto a
		/// simple item; for example "gt" maps to "le" because not (x &gt; v) is x &lt;= v. Lookup
		/// ignores case. An operator missing here makes negation throw, except "empty" and
		/// "expired", which are negated by flipping their boolean value instead.
		/// </summary>
		static readonly Dictionary<string, string> oppositeOperators = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
		{
			{ "eq", "ne" },
			{ "ne", "eq" },
			{ "gt", "le" },
			{ "le", "gt" },
			{ "lt", "ge" },
			{ "ge", "lt" },
			{ "startsWith", "notStartsWith" },
			{ "notStartsWith", "startsWith" },
			{ "endsWith", "notEndsWith" },
			{ "notEndsWith", "endsWith" },
			{ "contains", "notContains" },
			{ "notContains", "contains" },
		};

		/// <summary>
		/// Failures from the LDAP text parser and from the recursive walk reach the caller as
		/// CriteriaParsingException, keeping the original message and inner exception. Exceptions
		/// from ConvertTree or GlobalPatternDetector are thrown outside both try blocks, so they
		/// are not wrapped.
		/// </summary>
		public static Criteria Parse(string ldapFilter, CriteriaParsingContext context)
		{
			TreeNode<LdapFilterComponent> ldapFilterTree;
			try
			{
				ldapFilterTree = LdapFilterParser.Parse(ldapFilter);
			}
			catch (Exception ex)
			{
				throw new CriteriaParsingException(ex.Message, ex);
			}
			TreeNode<LdapFilterComponentInfo> internalTree = ConvertTree(ldapFilterTree);
			// A whole-filter pattern takes priority; a null result means no such pattern matched
			// and the node-by-node walk builds the criteria.
			Criteria criteria = GlobalPatternDetector.DetectDirectly(internalTree, context);
			if (criteria == null)
			{
				try
				{
					criteria = ParseFilterComponent(internalTree, context);
				}
				catch (CriteriaParsingException)
				{
					// Rethrown unchanged so an error raised deep in the recursion is not wrapped a
					// second time by the general handler below.
					throw;
				}
				catch (Exception ex)
				{
					throw new CriteriaParsingException(ex.Message, ex);
				}
			}
			return criteria;
		}

		/// <summary>
		/// Returns the parsed criteria, or on any exception a criteria with one advanced item that
		/// holds the original filter text, stored under the empty-string object type. For example,
		/// a filter using an approximate match (~=), which Parse rejects, still yields usable
		/// criteria this way.
		/// </summary>
		public static Criteria ParseSafe(string ldapFilter, CriteriaParsingContext context)
		{
			try
			{
				return Parse(ldapFilter, context);
			}
			catch (Exception)
			{
				// We did not manage to parse, create advanced criteria instead
				var items = new CompoundCriteriaItem();
				items.Add(new AdvancedCriteriaItem { LdapFilter = ldapFilter });
				return new Criteria().AddType(string.Empty, items);
			}
		}

		/// <summary>
		/// Dispatches on the node's component type and returns null for any type other than the
		/// four handled. Callers that combine child results pass that null on as it is.
		/// </summary>
		static Criteria ParseFilterComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
		{
			switch (treeNode.Data.ComponentType)
			{
				case LdapFilterComponentType.And:
					return ParseAndComponent(treeNode, context);
				case LdapFilterComponentType.Or:
					return ParseOrComponent(treeNode, context);
				case LdapFilterComponentType.Not:
					return ParseNotComponent(treeNode, context);
				case LdapFilterComponentType.Match:
					return ParseMatchComponent(treeNode, context);
				default:
					return null;
			}
		}

		/// <summary>
		/// Works in three stages. First, the detectors are tried against the whole AND node, and
		/// the first non-null result is returned. Second, partial detectors that recognise a
		/// pattern among some of the children are run, and their results are ANDed together. Last,
		/// each child not yet flagged IsProcessed is parsed recursively and ANDed in child order.
		/// The detector order decides which one wins when more than one pattern could match.
		/// </summary>
		static Criteria ParseAndComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
		{
			LdapFilterComponentInfo filterComponent = treeNode.Data;

			Criteria criteria;

			if ((criteria = ObjectTypeDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = AccountOptionsDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = AccountExpiresDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = TimestampAttributeDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = DateTimeAttributeDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = GroupTypeDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = ComputerTypeDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = AttributeOperatorDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			// The object-type result seeds the running criteria and may be null, so every merge
			// below checks for null before calling And.
			criteria = ObjectTypeDetector.DetectAsPartOfAndOrComponent(treeNode, context);
			Criteria additionalCriteria;
			if ((additionalCriteria = AccountExpiresDetector.DetectAsPartOfAndOrComponent(treeNode, context)) != null)
			{
				// The criteria here comes from ObjectTypeDetector and may be null.
				criteria = criteria == null ? additionalCriteria : criteria.And(additionalCriteria, true);
			}
			if ((additionalCriteria = TimestampAttributeDetector.DetectAsPartOfAndOrComponent(treeNode, context)) != null)
			{
				criteria = criteria == null ? additionalCriteria : criteria.And(additionalCriteria, true);
			}
			if ((additionalCriteria = DateTimeAttributeDetector.DetectAsPartOfAndOrComponent(treeNode, context)) != null)
			{
				criteria = criteria == null ? additionalCriteria : criteria.And(additionalCriteria, true);
			}
			if ((additionalCriteria = AccountOptionsDetector.DetectAsPartOfAndOrComponent(treeNode, context)) != null)
			{
				criteria = criteria == null ? additionalCriteria : criteria.And(additionalCriteria, true);
			}
			if ((additionalCriteria = ComputerTypeDetector.DetectAsPartOfAndOrComponent(treeNode, context)) != null)
			{
				criteria = criteria == null ? additionalCriteria : criteria.And(additionalCriteria, true);
			}
			// Only children left unflagged after the partial detectors are parsed here. Each
			// recursive parse flags its own node, so no child is converted twice.
			for (int i = 0; i < treeNode.Children.Count; i++)
			{
				TreeNode<LdapFilterComponentInfo> childNode = treeNode.Children[i];
				if (!childNode.Data.IsProcessed)
				{
					Criteria childCriteria = ParseFilterComponent(childNode, context);
					if (criteria == null)
					{
						criteria = childCriteria;
					}
					else
					{
						criteria = criteria.And(childCriteria, true);
					}
				}
			}
			// Flagging the node tells an enclosing And/Or loop that this subtree has already
			// produced its criteria.
			treeNode.Data.IsProcessed = true;
			return criteria;
		}

		/// <summary>
		/// Follows the same three stages as the AND case, but joins the results with Or. Four
		/// detectors are tried directly, and five partial detectors are run, starting with the
		/// object-type one. The computer-type partial detector is not run here.
		/// </summary>
		static Criteria ParseOrComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
		{
			LdapFilterComponentInfo filterComponent = treeNode.Data;

			Criteria criteria;

			if ((criteria = AccountExpiresDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = TimestampAttributeDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = DateTimeAttributeDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = AttributeOperatorDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			criteria = ObjectTypeDetector.DetectAsPartOfAndOrComponent(treeNode, context);
			Criteria additionalCriteria;
			if ((additionalCriteria = AccountExpiresDetector.DetectAsPartOfAndOrComponent(treeNode, context)) != null)
			{
				if (criteria == null)
				{
					criteria = additionalCriteria;
				}
				else
				{
					criteria = criteria.Or(additionalCriteria);
				}
			}
			if ((additionalCriteria = TimestampAttributeDetector.DetectAsPartOfAndOrComponent(treeNode, context)) != null)
			{
				if (criteria == null)
				{
					criteria = additionalCriteria;
				}
				else
				{
					criteria = criteria.Or(additionalCriteria);
				}
			}
			if ((additionalCriteria = DateTimeAttributeDetector.DetectAsPartOfAndOrComponent(treeNode, context)) != null)
			{
				if (criteria == null)
				{
					criteria = additionalCriteria;
				}
				else
				{
					criteria = criteria.Or(additionalCriteria);
				}
			}
			if ((additionalCriteria = AccountOptionsDetector.DetectAsPartOfAndOrComponent(treeNode, context)) != null)
			{
				if (criteria == null)
				{
					criteria = additionalCriteria;
				}
				else
				{
					criteria = criteria.Or(additionalCriteria);
				}
			}
			for (int i = 0; i < treeNode.Children.Count; i++)
			{
				TreeNode<LdapFilterComponentInfo> childNode = treeNode.Children[i];
				if (!childNode.Data.IsProcessed)
				{
					Criteria childCriteria = ParseFilterComponent(childNode, context);
					if (criteria == null)
					{
						criteria = childCriteria;
					}
					else
					{
						criteria = criteria.Or(childCriteria);
					}
				}
			}
			treeNode.Data.IsProcessed = true;
			return criteria;
		}

		/// <summary>
		/// The group type and DN detectors get the first chance at the NOT node. Otherwise the
		/// single operand in Children[0] is parsed, and the result is negated item by item.
		/// </summary>
		static Criteria ParseNotComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
		{
			LdapFilterComponentInfo filterComponent = treeNode.Data;

			Criteria criteria;

			if ((criteria = GroupTypeDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = DNAttributeDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			criteria = ParseFilterComponent(treeNode.Children[0], context);
			// Negation works only on criteria with exactly one object type entry, keyed "*".
			// Anything else is rejected instead of being negated wrongly.
			if (criteria.ObjectTypes.Length > 1 || criteria["*"] == null)
			{
				throw new CriteriaParsingException(Strings.ErrorCanNotParseCriteria);
			}
			criteria = NegateCriteriaItems(criteria);
			treeNode.Data.IsProcessed = true;
			return criteria;
		}

		/// <summary>
		/// Runs nine detectors in a fixed order on a single comparison. If none matches, it builds
		/// a plain item from the LDAP matching type.
		/// </summary>
		static Criteria ParseMatchComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
		{
			LdapFilterComponentInfo filterComponent = treeNode.Data;

			Criteria criteria;

			if ((criteria = ObjectTypeDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = AccountExpiresDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = AccountOptionsDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = TimestampAttributeDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = DateTimeAttributeDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = GroupTypeDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = ComputerTypeDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = DNAttributeDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			if ((criteria = AttributeOperatorDetector.DetectDirectly(treeNode, context)) != null)
			{
				filterComponent.IsProcessed = true;
				return criteria;
			}
			switch (filterComponent.MatchingType.Value)
			{
				case LdapMatchingType.EqualityMatch:
					return ParseEqualityComponent(treeNode, context);
				case LdapMatchingType.GreaterOrEqual:
					return ParseGreaterOrEqualComponent(treeNode, context);
				case LdapMatchingType.LessOrEqual:
					return ParseLessOrEqualComponent(treeNode, context);
				// An approximate match has no criteria operator, so it is rejected; ParseSafe then
				// keeps such a filter as raw LDAP text.
				case LdapMatchingType.ApproximateMatch:
					throw new CriteriaParsingException(Strings.ErrorCanNotParseCriteria);
				case LdapMatchingType.ExtensibleMatch:
					return ParseExtensibleMatchComponent(treeNode, context);
				case LdapMatchingType.Substring:
					return ParseSubstringComponent(treeNode, context);
				case LdapMatchingType.Present:
					return ParsePresentComponent(treeNode, context);
				default:
					return null;
			}
		}

		/// <summary>
		/// Builds one "eq" item under object type "*", with the value converted by
		/// ParseLdapFilterValue. For example, (department=Sales) gives Property "department",
		/// Operator "eq" and one value converted from "Sales".
		/// </summary>
		static Criteria ParseEqualityComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
		{
			LdapFilterComponentInfo filterComponent = treeNode.Data;

			SimpleCriteriaItem item = new SimpleCriteriaItem();
			item.Property = filterComponent.AttributeName;
			item.Operator = "eq";
			object value = ParseLdapFilterValue(filterComponent.AttributeName, filterComponent.Value, context);
			item.AddValue(value);
			CompoundCriteriaItem criteria = new CompoundCriteriaItem();
			criteria.Add(item);
			Criteria resultCriteria = new Criteria();
			resultCriteria.AddType("*", criteria);
			treeNode.Data.IsProcessed = true;
			return resultCriteria;
		}

		/// <summary>
		/// Same shape as the equality case with operator "ge", so (attr&gt;=5) becomes attr ge 5,
		/// converted through the attribute's syntax.
		/// </summary>
		static Criteria ParseGreaterOrEqualComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
		{
			LdapFilterComponentInfo filterComponent = treeNode.Data;

			SimpleCriteriaItem item = new SimpleCriteriaItem();
			item.Property = filterComponent.AttributeName;
			item.Operator = "ge";
			object value = ParseLdapFilterValue(filterComponent.AttributeName, filterComponent.Value, context);
			item.AddValue(value);
			CompoundCriteriaItem criteria = new CompoundCriteriaItem();
			criteria.Add(item);
			Criteria resultCriteria = new Criteria();
			resultCriteria.AddType("*", criteria);
			treeNode.Data.IsProcessed = true;
			return resultCriteria;
		}

		/// <summary>
		/// Same shape as the equality case with operator "le" for (attr&lt;=v).
		/// </summary>
		static Criteria ParseLessOrEqualComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
		{
			LdapFilterComponentInfo filterComponent = treeNode.Data;

			SimpleCriteriaItem item = new SimpleCriteriaItem();
			item.Property = filterComponent.AttributeName;
			item.Operator = "le";
			object value = ParseLdapFilterValue(filterComponent.AttributeName, filterComponent.Value, context);
			item.AddValue(value);
			CompoundCriteriaItem criteria = new CompoundCriteriaItem();
			criteria.Add(item);
			Criteria resultCriteria = new Criteria();
			resultCriteria.AddType("*", criteria);
			treeNode.Data.IsProcessed = true;
			return resultCriteria;
		}

		/// <summary>
		/// Extensible matches are not turned into simple items; the component is written back to
		/// LDAP text inside an advanced item instead.
		/// </summary>
		static Criteria ParseExtensibleMatchComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
		{
			LdapFilterComponentInfo filterComponent = treeNode.Data;

			AdvancedCriteriaItem item = new AdvancedCriteriaItem();

			// Separate ldap filter is necessary as we don't want to hide other nodes
			TreeNode<LdapFilterComponent> fullLdapTree = TreeNode<LdapFilterComponent>.CreateRootNode(treeNode.Data.FilterComponent);

			// Composing from a one-node tree that holds only this component gives just this
			// comparison's text, not the text of the whole filter.
			item.LdapFilter = LdapFilterComposer.Compose(fullLdapTree);
			CompoundCriteriaItem criteria = new CompoundCriteriaItem();
			criteria.Add(item);
			Criteria resultCriteria = new Criteria();
			resultCriteria.AddType("*", criteria);
			return resultCriteria;
		}

		/// <summary>
		/// Accepts only three shapes of Values. ["", "abc", ""] gives contains "abc". ["abc", ""]
		/// gives startsWith "abc", and ["", "abc"] gives endsWith "abc". Any other count, or any
		/// other pattern of empty pieces such as ["a", "b"], throws CriteriaParsingException.
		/// </summary>
		static Criteria ParseSubstringComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
		{
			LdapFilterComponentInfo filterComponent = treeNode.Data;

			SimpleCriteriaItem item = new SimpleCriteriaItem();
			item.Property = filterComponent.AttributeName;
			string[] values = filterComponent.Values;
			if (!(values.Length >= 2 && values.Length <= 3))
			{
				throw new CriteriaParsingException(Strings.ErrorCanNotParseCriteria);
			}

			if (values.Length == 3)
			{
				if (!values[0].IsNullOrEmpty() || values[1].IsNullOrEmpty() || !values[2].IsNullOrEmpty())
				{
					throw new CriteriaParsingException(Strings.ErrorCanNotParseCriteria);
				}
				item.Operator = "contains";
				// Substring pieces are always converted with the string syntax rather than the
				// attribute's schema syntax that ParseLdapFilterValue would use.
				item.AddValue(Syntax.String.FromLdapFilter(values[1]));
			}
			else
			{
				if (!values[0].IsNullOrEmpty() && values[1].IsNullOrEmpty())
				{
					item.Operator = "startsWith";
					item.AddValue(Syntax.String.FromLdapFilter(values[0]));
				}
				else
				{
					if (values[0].IsNullOrEmpty() && !values[1].IsNullOrEmpty())
					{
						item.Operator = "endsWith";
						item.AddValue(Syntax.String.FromLdapFilter(values[1]));
					}
					else
					{
						throw new CriteriaParsingException(Strings.ErrorCanNotParseCriteria);
					}
				}
			}

			CompoundCriteriaItem criteria = new CompoundCriteriaItem();
			criteria.Add(item);
			Criteria resultCriteria = new Criteria();
			resultCriteria.AddType("*", criteria);
			treeNode.Data.IsProcessed = true;
			return resultCriteria;
		}

		/// <summary>
		/// A presence test (attr=*) becomes operator "empty" with the value false, meaning the
		/// attribute is not empty. Negation flips this boolean instead of changing the operator.
		/// </summary>
		static Criteria ParsePresentComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
		{
			LdapFilterComponentInfo filterComponent = treeNode.Data;

			SimpleCriteriaItem item = new SimpleCriteriaItem();
			item.Property = filterComponent.AttributeName;
			item.Operator = "empty";
			item.AddValue(false);
			CompoundCriteriaItem criteria = new CompoundCriteriaItem();
			criteria.Add(item);
			Criteria resultCriteria = new Criteria();
			resultCriteria.AddType("*", criteria);
			treeNode.Data.IsProcessed = true;
			return resultCriteria;
		}

		/// <summary>
		/// Negates only the "*" entry, which ParseNotComponent has already checked is the only
		/// object type, and wraps the negated item under "*" again.
		/// </summary>
		static Criteria NegateCriteriaItems(Criteria originalCriteria)
		{
			CompoundCriteriaItem criteria;
			criteria = NegateComplexCriteriaItem(originalCriteria["*"]);
			Criteria result = new Criteria();
			result.AddType("*", criteria);
			return result;
		}

		static CriteriaItem NegateCriteriaItem(CriteriaItem originalCriteriaItem)
		{
			switch (originalCriteriaItem.ItemType)
			{
				case CriteriaItemType.Compound:
					return NegateComplexCriteriaItem((CompoundCriteriaItem)originalCriteriaItem);
				case CriteriaItemType.Simple:
					return NegateSimpleCriteriaItem((SimpleCriteriaItem)originalCriteriaItem);
				case CriteriaItemType.Advanced:
					return NegateAdvancedCriteriaItem((AdvancedCriteriaItem)originalCriteriaItem);
			}

			return null;
		}

		/// <summary>
		/// Applies De Morgan's rules: it swaps And and Or and negates each child. For example, (a
		/// eq 1 And b eq 2) becomes (a ne 1 Or b ne 2).
		/// </summary>
		static CompoundCriteriaItem NegateComplexCriteriaItem(CompoundCriteriaItem originalCriteriaItem)
		{
			var result = new CompoundCriteriaItem();
			result.LogicalOperator = originalCriteriaItem.LogicalOperator == LogicalOperator.And
				? LogicalOperator.Or : LogicalOperator.And;
			foreach (var item in originalCriteriaItem.Items)
			{
				var resultItem = NegateCriteriaItem(item);
				result.Add(resultItem);
			}
			return result;
		}

		/// <summary>
		/// For the boolean operators "empty" and "expired", negation flips the stored value. For
		/// the others it swaps in the opposite operator and also flips ValueLogicalOperator. For
		/// example, x eq 1 Or x eq 2 becomes x ne 1 And x ne 2. The values themselves are carried
		/// over unchanged.
		/// </summary>
		static CriteriaItem NegateSimpleCriteriaItem(SimpleCriteriaItem originalCriteriaItem)
		{
			System.StringComparer comparer = System.StringComparer.OrdinalIgnoreCase;
			string itemOperator = originalCriteriaItem.Operator;
			if (comparer.Equals(itemOperator, "empty") || comparer.Equals(itemOperator, "expired"))
			{
				return NegateBooleanCriteriaItem(originalCriteriaItem);
			}
			else
			{
				string oppositeOperator;
				if (!oppositeOperators.TryGetValue(itemOperator, out oppositeOperator))
				{
					throw new CriteriaParsingException(Strings.ErrorCanNotParseCriteria);
				}
				var item = new SimpleCriteriaItem();
				item.Property = originalCriteriaItem.Property;
				item.ValueLogicalOperator = originalCriteriaItem.ValueLogicalOperator == LogicalOperator.And
					? LogicalOperator.Or : LogicalOperator.And;
				item.Operator = oppositeOperator;
				foreach (object val in originalCriteriaItem.Values)
				{
					item.AddValue(val);
				}
				return item;
			}
		}

		static CriteriaItem NegateAdvancedCriteriaItem(AdvancedCriteriaItem originalCriteriaItem)
		{
			// Advanced items hold raw LDAP text, so they are negated at the text level by
			// FilterBuilder instead of by changing an operator.
			string negatedFilter = FilterBuilder.CreateNegation(originalCriteriaItem.LdapFilter);
			var item = new AdvancedCriteriaItem();
			item.LdapFilter = negatedFilter;
			return item;
		}

		static CriteriaItem NegateBooleanCriteriaItem(SimpleCriteriaItem originalCriteriaItem)
		{
			var item = new SimpleCriteriaItem();
			item.Property = originalCriteriaItem.Property;
			item.Operator = originalCriteriaItem.Operator;
			// Only the first value is read, and it must be a bool or the cast throws.
			item.Values.Add(!(bool)originalCriteriaItem.Values[0]);
			return item;
		}

		/// <summary>
		/// Copies the tree depth-first. Each LDAP node is prepared first, and the children of the
		/// prepared node are converted and attached under the new info node. The top-level call,
		/// with no parent, returns the root.
		/// </summary>
		static TreeNode<LdapFilterComponentInfo> ConvertTree(TreeNode<LdapFilterComponent> node, TreeNode<LdapFilterComponentInfo> parentNode = null)
		{
			// Prepare node
			node = PrepareNode(node);

			// Process component
			TreeNode<LdapFilterComponentInfo> internalNode = CreateNode(node.Data, parentNode);

			// Process child components
			foreach (TreeNode<LdapFilterComponent> childNode in node.Children)
			{
				// The returned child node is not needed here because CreateNode has already
				// attached it to internalNode.
				ConvertTree(childNode, internalNode);
			}

			return internalNode;
		}

		static TreeNode<LdapFilterComponentInfo> CreateNode(LdapFilterComponent filterComponent, TreeNode<LdapFilterComponentInfo> parentNode)
		{
			var componentInfo = new LdapFilterComponentInfo(filterComponent);
			if (parentNode == null)
			{
				return TreeNode<LdapFilterComponentInfo>.CreateRootNode(componentInfo);
			}
			else
			{
				// A new child is appended after the existing ones, so child order matches the LDAP
				// filter, and the And/Or loops depend on that order.
				return parentNode.CreateAndAddAsChild(componentInfo);
			}
		}

		static TreeNode<LdapFilterComponent> PrepareNode(TreeNode<LdapFilterComponent> node)
		{
			// Group type filter rewriting is the only preparation step, and it may return a
			// different node. That is why ConvertTree reassigns node before reading its data and
			// children.
			return GroupTypeDetector.PrepareFilter(node);
		}

		/// <summary>
		/// Converts a filter value into a typed object and returns null for null input. When value
		/// references are allowed and the text contains a reference delimiter, the text is kept as
		/// a string. Otherwise the attribute's schema syntax would try to parse the reference
		/// expression as, for example, a number. All other values go through the schema syntax
		/// looked up for the attribute.
		/// </summary>
		public static object ParseLdapFilterValue(string attributeName, string filterValue, CriteriaParsingContext context)
		{
			if (filterValue == null)
			{
				return null;
			}

			if (context.ValueReferencesAllowed && ValueReferenceExpression.ContainsValueReferencesDelimiter(filterValue))
			{
				return Syntax.String.FromLdapFilter(filterValue);
			}
			else
			{
				return context.Context.Schema.GetAttributeSyntax(attributeName).FromLdapFilter(filterValue);
			}
		}
	}
}
