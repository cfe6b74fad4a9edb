/*
 * Recognizes LDAP filter fragments that test the groupType attribute and turns each one into a
 * group criteria item that lists one or more group kind names. PrepareFilter first rewrites a
 * single groupType bitwise match into one canonical form. DetectDirectly then runs a
 * PatternDetector over a pattern list that is built once and shared, and it does so only when
 * PreCheck finds a groupType extensible match in the tree. GroupTypePattern also accepts a
 * template that is wrapped in a single Not, and in that case it emits a negated item.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Utils;
using StringComparer = System.StringComparer;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
	static class GroupTypeDetector
	{
		/// <summary>
		/// This list is built once when the type is initialized and is shared by every
		/// DetectDirectly call. It is initialized before the two fields below it, which is harmless
		/// only because CreatePatterns uses neither of them.
		/// </summary>
		private static readonly List<Pattern> patterns = CreatePatterns();

		/// <summary>
		/// Each entry is a mask with exactly one bit set (2^0 to 2^3 and 2^31), written in unsigned
		/// decimal. For a one-bit mask, testing any of its bits and testing all of its bits give
		/// the same answer, so PrepareFilter can swap the rule. The comparison is ordinal, so a
		/// value such as "01" is not recognized.
		/// </summary>
		private static readonly HashSet<string> oneBitValues = new HashSet<string>(StringComparer.Ordinal) { "1", "2", "4", "8", "2147483648" };

		//пониженный -> полный
		private static readonly Dictionary<string, string> valueReplacements =
			new Dictionary<string, string>(StringComparer.Ordinal) { { "-2147483648", "2147483648" } };


		/// <summary>
		/// Returns the node itself when nothing changes, and a new node with the same parent when
		/// the value or rule is rewritten; the original node is never edited. Only groupType
		/// extensible match nodes with one of the two bitwise rules are considered.
		/// </summary>
		public static TreeNode<LdapFilterComponent> PrepareFilter(TreeNode<LdapFilterComponent> node)
		{
			// The attribute name is compared case-insensitively. Every other kind of node is
			// passed through untouched.
			if (!StringComparer.OrdinalIgnoreCase.Equals(node.Data.AttributeName, "groupType") ||
				node.Data.ComponentType != LdapFilterComponentType.Match || node.Data.MatchingType != LdapMatchingType.ExtensibleMatch)
			{
				return node;
			}
			string m = node.Data.MatchingRule;
			if (m != "1.2.840.113556.1.4.804" && m != "1.2.840.113556.1.4.803")
			{
				return node;
			}

			bool isModified = false;

			string value = node.Data.Value;
			// The signed form is mapped to the unsigned form first so that the one-bit check below
			// can see it. Example: the value "-2147483648" with the rule ending in 804 becomes
			// "2147483648", which is in oneBitValues, so the rule also changes to the one ending
			// in 803, and both changes go into one new node. A null Value makes TryGetValue throw
			// ArgumentNullException.
			if (valueReplacements.TryGetValue(node.Data.Value, out string replace))
			{
				isModified = true;
				value = replace;
			}
			// The rule is only ever changed from the one ending in 804 to the one ending in 803,
			// and only for one-bit masks. A mask such as "3" keeps its rule because, with two
			// bits, the two tests differ.
			if (oneBitValues.Contains(value) && m == "1.2.840.113556.1.4.804")
			{
				isModified = true;
				m = "1.2.840.113556.1.4.803";
			}

			if (!isModified)
			{
				return node;
			}

			// Only the single value, rewritten or not, is carried into the copy. The component
			// type, matching type, attribute name and Dn come from the original.
			LdapFilterComponent data = new LdapFilterComponent(node.Data.ComponentType, node.Data.MatchingType,
				node.Data.AttributeName, node.Data.Dn, m, new[] { value });
			// The copy points at the same parent, and no children are added to it here.
			TreeNode<LdapFilterComponent> modified = new TreeNode<LdapFilterComponent>(data, node.Parent);
			return modified;
		}


		/// <summary>
		/// A new PatternDetector is created on each call over the shared, presorted patterns, with
		/// PreCheck as the gate.
		/// </summary>
		public static Criteria DetectDirectly(TreeNode<LdapFilterComponentInfo> treeNode,
			CriteriaParsingContext context)
		{
			return new PatternDetector(patterns, PreCheck).DetectDirectly(treeNode, context);
		}


		/// <summary>
		/// Returns false, which skips pattern detection, when FindNode locates no groupType
		/// extensible-match node anywhere in the tree.
		/// </summary>
		private static bool PreCheck(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
		{
			TreeNode<LdapFilterComponentInfo> info = treeNode.FindNode(component =>
				StringComparer.OrdinalIgnoreCase.Equals(component.AttributeName, "groupType") &&
				component.ComponentType == LdapFilterComponentType.Match &&
				(component.MatchingType == LdapMatchingType.ExtensibleMatch || component.MatchingType == LdapMatchingType.ExtensibleMatch));
			return info != null;
		}


		/// <summary>
		/// Each entry pairs a template filter tree with the kind names that a match emits. Several
		/// kinds have more than one template. For example, "distribution" appears as a plain Not of
		/// the security test, then with a groupType presence test added, and then with that test
		/// plus the 0xE (2|4|8) bit-or mask, so differently written filters map to the same name.
		/// </summary>
		private static List<Pattern> CreatePatterns()
		{
			List<Pattern> list = new List<Pattern>();
			list.Add(CreatePattern(CreateSecurityGroupComponent(), "security"));

			TreeNode<LdapFilterComponent> node = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
			node.CreateAndAddAsChild(CreateSecurityGroupComponent());
			node.CreateAndAddAsChild(LdapFilterComponent.CreateBitOrMatchComponent("groupType", 0xE));
			list.Add(new GroupTypePattern(new PatternInfo(node), new[] { "security" }));

			list.Add(CreatePatternWithNegation(CreateSecurityGroupComponent(), "distribution"));

			node = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
			node.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent()).CreateAndAddAsChild(CreateSecurityGroupComponent());
			node.CreateAndAddAsChild(LdapFilterComponent.CreatePresentComponent("groupType"));
			list.Add(new GroupTypePattern(new PatternInfo(node), new[] { "distribution" }));

			node = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
			node.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent()).CreateAndAddAsChild(CreateSecurityGroupComponent());
			node.CreateAndAddAsChild(LdapFilterComponent.CreatePresentComponent("groupType"));
			node.CreateAndAddAsChild(LdapFilterComponent.CreateBitOrMatchComponent("groupType", 0xE));
			list.Add(new GroupTypePattern(new PatternInfo(node), new[] { "distribution" }));


			LdapFilterComponent component;
			component = LdapFilterComponent.CreateBitAndMatchComponent("groupType", 1);
			list.Add(CreatePattern(component, "system"));

			component = LdapFilterComponent.CreateBitAndMatchComponent("groupType", (uint)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP);
			list.Add(CreatePattern(component, "global"));

			component = LdapFilterComponent.CreateBitAndMatchComponent("groupType", (uint)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP);
			list.Add(CreatePattern(component, "local"));

			component = LdapFilterComponent.CreateBitAndMatchComponent("groupType", (uint)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP);
			list.Add(CreatePattern(component, "universal"));


			// Each of these three templates ORs two flags under a bit-or rule and lists both
			// names, so one match yields an item with two values.
			component = LdapFilterComponent.CreateBitOrMatchComponent("groupType", (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP | (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP);
			list.Add(CreatePattern(component, "local", "global"));

			component = LdapFilterComponent.CreateBitOrMatchComponent("groupType", (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP | (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP);
			list.Add(CreatePattern(component, "local", "universal"));

			component = LdapFilterComponent.CreateBitOrMatchComponent("groupType", (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP | (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP);
			list.Add(CreatePattern(component, "global", "universal"));


			// Each security kind has two templates: an And of the security test with a bit-and on
			// one flag, and an exact equality on the OR of both flags, taken through int and then
			// widened to long.
			list.Add(CreateSecurityAndPattern(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP, "local security"));

			component = LdapFilterComponent.CreateEqualComponent("groupType",
				(long)((int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED | (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP));
			list.Add(CreatePattern(component, "local security"));

			list.Add(CreateSecurityAndPattern(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP, "global security"));

			component = LdapFilterComponent.CreateEqualComponent("groupType",
				(long)((int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED | (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP));
			list.Add(CreatePattern(component, "global security"));

			list.Add(CreateSecurityAndPattern(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP, "universal security"));

			component = LdapFilterComponent.CreateEqualComponent("groupType",
				(long)((int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED | (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP));
			list.Add(CreatePattern(component, "universal security"));

			// Each distribution kind has three templates: Not-security with the flag's bit-and
			// test, the same with a groupType presence test added, and an exact equality on the
			// flag value alone.
			list.Add(CreateDistributionAndPattern(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP, "local distribution", false));
			list.Add(CreateDistributionAndPattern(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP, "local distribution", true));

			component = LdapFilterComponent.CreateEqualComponent("groupType", (uint)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP);
			list.Add(CreatePattern(component, "local distribution"));

			list.Add(CreateDistributionAndPattern(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP, "global distribution", false));
			list.Add(CreateDistributionAndPattern(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP, "global distribution", true));

			component = LdapFilterComponent.CreateEqualComponent("groupType", (uint)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP);
			list.Add(CreatePattern(component, "global distribution"));

			list.Add(CreateDistributionAndPattern(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP, "universal distribution", false));
			list.Add(CreateDistributionAndPattern(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP, "universal distribution", true));

			component = LdapFilterComponent.CreateEqualComponent("groupType", (uint)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP);
			list.Add(CreatePattern(component, "universal distribution"));


			list.Add(CreateMailEnabledSecurityGroupPattern());
			list.Add(CreateMailEnabledDistributionGroupPattern());

			// Sorts by PatternInfo.Weight, largest first. List.Sort is not stable, so patterns of
			// equal weight can end up in any relative order.
			list.Sort((p1, p2) => p2.PatternInfo.Weight.CompareTo(p1.PatternInfo.Weight));
			return list;
		}

		private static GroupTypePattern CreateSecurityAndPattern(ADS_GROUP_TYPE_ENUM adsGroupType, string groupTypeValue)
		{
			TreeNode<LdapFilterComponent> node = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
			node.CreateAndAddAsChild(CreateSecurityGroupComponent());
			LdapFilterComponent component;
			// unchecked turns a negative enum value into its 32-bit pattern as a uint instead of
			// throwing OverflowException under checked arithmetic.
			component = LdapFilterComponent.CreateBitAndMatchComponent("groupType", unchecked((uint)adsGroupType));
			node.CreateAndAddAsChild(component);
			return new GroupTypePattern(new PatternInfo(node), new[] { groupTypeValue });
		}

		/// <summary>
		/// addGroupTypeNotEmpty adds a groupType presence test between the negated security test
		/// and the flag test, which gives the second spelling of the same kind.
		/// </summary>
		private static GroupTypePattern CreateDistributionAndPattern(ADS_GROUP_TYPE_ENUM adsGroupType, string groupTypeValue, bool addGroupTypeNotEmpty)
		{
			TreeNode<LdapFilterComponent> node = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
			node.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent()).CreateAndAddAsChild(CreateSecurityGroupComponent());
			if (addGroupTypeNotEmpty)
			{
				node.CreateAndAddAsChild(LdapFilterComponent.CreatePresentComponent("groupType"));
			}
			LdapFilterComponent component;
			component = LdapFilterComponent.CreateBitAndMatchComponent("groupType", unchecked((uint)adsGroupType));
			node.CreateAndAddAsChild(component);
			return new GroupTypePattern(new PatternInfo(node), new[] { groupTypeValue });
		}

		/// <summary>
		/// The mailNickname presence test is the only thing that separates this template from the
		/// plain "security" one.
		/// </summary>
		private static Pattern CreateMailEnabledSecurityGroupPattern()
		{
			TreeNode<LdapFilterComponent> node = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
			node.CreateAndAddAsChild(CreateSecurityGroupComponent());
			node.CreateAndAddAsChild(LdapFilterComponent.CreatePresentComponent("mailNickname"));
			return new GroupTypePattern(new PatternInfo(node), new[] { "mail-enabled security" });
		}

		/// <summary>
		/// This mirrors the mail-enabled security template, with the security test wrapped in Not.
		/// </summary>
		private static Pattern CreateMailEnabledDistributionGroupPattern()
		{
			TreeNode<LdapFilterComponent> node = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
			node.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent()).CreateAndAddAsChild(CreateSecurityGroupComponent());
			node.CreateAndAddAsChild(LdapFilterComponent.CreatePresentComponent("mailNickname"));
			return new GroupTypePattern(new PatternInfo(node), new[] { "mail-enabled distribution" });
		}

		/// <summary>
		/// Every security and distribution template uses this as its security test, and the
		/// distribution templates wrap it in Not.
		/// </summary>
		private static LdapFilterComponent CreateSecurityGroupComponent()
		{
			return LdapFilterComponent.CreateBitAndMatchComponent("groupType", unchecked((uint)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED));
		}

		/// <summary>
		/// The component alone becomes the root, so the template is a single node. The params names
		/// become the values that the criteria item will emit.
		/// </summary>
		private static GroupTypePattern CreatePattern(LdapFilterComponent component, params string[] values)
		{
			return new GroupTypePattern(new PatternInfo(TreeNode<LdapFilterComponent>.CreateRootNode(component)), values);
		}

		/// <summary>
		/// The component sits under a Not root, so this template matches only filters where the
		/// test is negated.
		/// </summary>
		private static GroupTypePattern CreatePatternWithNegation(LdapFilterComponent component, params string[] values)
		{
			TreeNode<LdapFilterComponent> node = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateNotComponent());
			node.CreateAndAddAsChild(component);
			return new GroupTypePattern(new PatternInfo(node), values);
		}
	}


	/// <summary>
	/// A template that, once matched, yields a "group" criteria item on adm-SearchAttrGroupType
	/// carrying the kind names it was built with.
	/// </summary>
	class GroupTypePattern : Pattern
	{
		/// <summary>
		/// The array is held by reference, and TryCreateCriteria adds all of its names to each item
		/// it builds.
		/// </summary>
		private string[] values;
		private const string addNegationParamName = "AddNegation";

		public GroupTypePattern(PatternInfo patternInfo, string[] values) : base(patternInfo)
		{
			this.values = values;
		}

		protected override bool CompareNodesDirectly(TreeNode<LdapFilterComponent> patternNode,
			TreeNode<LdapFilterComponentInfo> filterNode, DetectPatternContext context)
		{
			// A direct structural match is tried first, so a match is recorded as negated only
			// when the plain comparison fails.
			if (base.CompareNodesDirectly(patternNode, filterNode, context))
			{
				return true;
			}

			// The Not must have exactly one child, and that child must match the template. The
			// AddNegation parameter records this for TryCreateCriteria.
			if (filterNode.Data.ComponentType == LdapFilterComponentType.Not && filterNode.Children.Count == 1 &&
				base.CompareNodesDirectly(patternNode, filterNode.Children[0], context))
			{
				context.TryAddParameter(addNegationParamName, null);
				return true;
			}
			return false;
		}

		protected override Criteria TryCreateCriteria(DetectPatternContext context)
		{
			string op;
			LogicalOperator logicalOp;
			// A negated match flips each value test to "ne" and joins the values with Or, because
			// by De Morgan, not (a and b) is (not a) or (not b). For example, a negated match on a
			// template with "local" and "global" gives "ne local Or ne global".
			if (context.HasParameter(addNegationParamName))
			{
				op = "ne";
				logicalOp = LogicalOperator.Or;
			}
			else
			{
				op = "eq";
				logicalOp = LogicalOperator.And;
			}
			SimpleCriteriaItem item = new SimpleCriteriaItem
			{
				Property = "adm-SearchAttrGroupType",
				Operator = op,
				ValueLogicalOperator = logicalOp
			};
			item.AddValues(values);

			Criteria criteria = new Criteria();
			// The item is attached under the "group" object type.
			criteria.AddType("group", item);
			return criteria;
		}
	}
}
