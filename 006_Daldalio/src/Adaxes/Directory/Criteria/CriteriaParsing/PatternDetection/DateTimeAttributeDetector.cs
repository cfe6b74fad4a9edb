/*
 * Supplies the pattern list for date/time attribute filters. The list holds placeholder trees with
 * {AttributeName}-style slots for three shapes: a single <= test, a single >= test, and an AND of
 * >= MinValue and <= MaxValue. Each tree is paired with a comparison operator in a
 * DateTimeAttributePattern. The list is built once, statically, and handed together with a
 * schema-based PreCheck to a new PatternDetector on each call. Several patterns share one tree
 * shape; the pattern classes decide from the bound values which of them produces criteria.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
	/// <summary>
	/// Detects matching items corresponding to criteria items with date/time comparison operators
	/// like "lt" and "gt", and composed operators:
	/// — "occurredMoreThan"
	/// — "occurredAgo"
	/// — "occurredLessThan"
	/// — "willOccurInLessThan"
	/// — "willOccurIn"
	/// — "willOccurInMoreThan"
	/// </summary>
	internal class DateTimeAttributeDetector
	{
        public static Criteria DetectDirectly(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
        {
            // The shared static list is reused; only the detector is new for each call.
            PatternDetector detector = new PatternDetector(patterns, PreCheck);
            return detector.DetectDirectly(treeNode, context);
        }

        public static Criteria DetectAsPartOfAndOrComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
        {
            PatternDetector detector = new PatternDetector(patterns, PreCheck);
            return detector.DetectAsPartOfAndOrComponent(treeNode, context);
        }

        /// <summary>
        /// True if at least one Match node names an attribute whose schema syntax is DateTime; the
        /// syntax is looked up through the parsing context for each Match node visited.
        /// </summary>
        private static bool PreCheck(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
        {
            return treeNode.FindNode(component => component.ComponentType == LdapFilterComponentType.Match && context.Context.Schema.GetAttributeSyntax(component.AttributeName).Type == SyntaxType.DateTime) != null;
        }

        private static List<Pattern> CreatePatterns()
        {
            string attributePlaceholder = DetectPatternContext.BuildPlaceholder("AttributeName");
            string valuePlaceholder = DetectPatternContext.BuildPlaceholder("Value");

            List<Pattern> result = new List<Pattern>();

            // Tree shape attr <= value. It backs both occurredMoreThan and lt, so one tree object
            // is shared by two patterns.
            TreeNode<LdapFilterComponent> treeNode1 = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateMatchingComponent(attributePlaceholder, LdapMatchingType.LessOrEqual, valuePlaceholder));
            // Both this pattern and lt can accept the same filter when the value is a date
            // reference, so their relative order in the sorted list matters; they differ in the
            // final PatternInfo argument (1 here, 0 for lt).
            DateTimeAttributePattern pattern1 = new DateTimeAttributePattern(new PatternInfo(treeNode1, false, false, TombstoneAllowability.Everywhere, 1), "occurredMoreThan");
            result.Add(pattern1);
            // lt maps the <= filter directly and keeps the filter value as converted by the
            // attribute syntax.
            pattern1 = new DateTimeAttributePattern(new PatternInfo(treeNode1, false, false, TombstoneAllowability.Everywhere, 0), "lt");
            result.Add(pattern1);

            // Each AND-range pattern gets its own CreateMinMaxFilter tree. The four patterns share
            // that shape and are told apart by the day offsets of MinValue and MaxValue: sign,
            // zero, midnight, and a one-day gap. The checks in DateTimeAttributePatternBase make
            // those four cases mutually exclusive.
            pattern1 = new DateTimeAttributePattern(new PatternInfo(CreateMinMaxFilter(), true, false, TombstoneAllowability.Everywhere, 0), "occurredAgo");
            result.Add(pattern1);
            pattern1 = new DateTimeAttributePattern(new PatternInfo(CreateMinMaxFilter(), true, false, TombstoneAllowability.Everywhere, 0), "occurredLessThan");
            result.Add(pattern1);
            pattern1 = new DateTimeAttributePattern(new PatternInfo(CreateMinMaxFilter(), true, false, TombstoneAllowability.Everywhere, 0), "willOccurInLessThan");
            result.Add(pattern1);
            pattern1 = new DateTimeAttributePattern(new PatternInfo(CreateMinMaxFilter(), true, false, TombstoneAllowability.Everywhere, 0), "willOccurIn");
            result.Add(pattern1);

            // Mirror of treeNode1 for attr >= value, shared by willOccurInMoreThan and gt.
            TreeNode<LdapFilterComponent> treeNode2 = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateMatchingComponent(attributePlaceholder, LdapMatchingType.GreaterOrEqual, valuePlaceholder));
            DateTimeAttributePattern pattern2 = new DateTimeAttributePattern(new PatternInfo(treeNode2, false, false, TombstoneAllowability.Everywhere, 1), "willOccurInMoreThan");
            result.Add(pattern2);
            pattern2 = new DateTimeAttributePattern(new PatternInfo(treeNode2, false, false, TombstoneAllowability.Everywhere, 0), "gt");
            result.Add(pattern2);

            // Puts the list passed to PatternDetector in descending Weight order.
            result.Sort((p1, p2) => p2.PatternInfo.Weight.CompareTo(p1.PatternInfo.Weight));

            return result;
        }

        /// <summary>
        /// Builds (&amp;(attr&gt;={MinValue})(attr&lt;={MaxValue})); the same AttributeName
        /// placeholder appears in both children.
        /// </summary>
        private static TreeNode<LdapFilterComponent> CreateMinMaxFilter()
        {
            string attributePlaceholder = DetectPatternContext.BuildPlaceholder("AttributeName");
            string valuePlaceholderMin = DetectPatternContext.BuildPlaceholder("MinValue");
            string valuePlaceholderMax = DetectPatternContext.BuildPlaceholder("MaxValue");

            TreeNode<LdapFilterComponent> result = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

            result.CreateAndAddAsChild(LdapFilterComponent.CreateMatchingComponent(attributePlaceholder, LdapMatchingType.GreaterOrEqual, valuePlaceholderMin));
            result.CreateAndAddAsChild(LdapFilterComponent.CreateMatchingComponent(attributePlaceholder, LdapMatchingType.LessOrEqual, valuePlaceholderMax));

            return result;
        }

        private static readonly List<Pattern> patterns = CreatePatterns();
	}
}
