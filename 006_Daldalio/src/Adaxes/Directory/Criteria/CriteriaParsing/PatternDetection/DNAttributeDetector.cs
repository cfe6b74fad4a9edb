/*
 * Maps LDAP filter shapes on a DN-valued attribute to search criteria built on a direct or an
 * indirect virtual property. A static list of patterns is built once, and every DetectDirectly
 * call wraps that same list in a new PatternDetector with no pre-check. Each pattern is a small
 * LDAP filter tree: an equality test with a value placeholder, a presence test, or a placeholder
 * extensible match with the 1.2.840.113556.1.4.1941 rule, each plain and negated. Each tree is
 * paired with a DNAttributePattern that knows the target property, the operator and an optional
 * fixed value.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
    /// <summary> Text routines to support detection of patterns related to criteria evaluator virtual properties directly.
    /// </summary>
    internal static class DNAttributeDetector
    {
        /// <summary>
        /// Filled during type initialization and then only read. Every detection call shares this
        /// one list rather than rebuilding the trees.
        /// </summary>
        static readonly List<Pattern> patterns = CreatePatterns();

        /// <summary>
        /// A new PatternDetector is made on each call, but it always gets the same static list.
        /// Passing null where GlobalPatternDetector passes its PreCheck delegate means no pre-check
        /// is supplied.
        /// </summary>
        public static Criteria DetectDirectly(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context) =>
            new PatternDetector(patterns, null).DetectDirectly(treeNode, context);



        /// <summary>
        /// Six attributes are registered. The first four have an indirect property and get six
        /// patterns each. managedBy and managedObjects pass null for it and get four each, so the
        /// list holds 32 patterns. manager and directReports map their direct forms to attributes
        /// of the same name.
        /// </summary>
        private static List<Pattern> CreatePatterns()
        {
            var patterns = new List<Pattern>();
            AddPatternsForAttribute(patterns, "member", "adm-SearchAttrDirectMembers", "adm-SearchAttrMembers");
            AddPatternsForAttribute(patterns, "memberOf", "adm-SearchAttrDirectMemberOf", "adm-SearchAttrMemberOf");
            AddPatternsForAttribute(patterns, "manager", "manager", "adm-SearchAttrAllManagers");
            AddPatternsForAttribute(patterns, "directReports", "directReports", "adm-SearchAttrSubordinates");
            AddPatternsForAttribute(patterns, "managedBy", "adm-SearchAttrDirectManagedByPrimary", null);
            AddPatternsForAttribute(patterns, "managedObjects", "adm-SearchAttrDirectManagedObjectsPrimary", null);
            return patterns;
        }

        /// <summary>
        /// Adds four direct patterns and, when an indirect name is given, two extensible-match
        /// ones. For example, "member" yields (member=%value%) → adm-SearchAttrDirectMembers eq
        /// value, its negation → ne, (member=*) → empty false, and (!(member=*)) → empty true.
        /// (member:1.2.840.113556.1.4.1941:=%value%) and its negation map to adm-SearchAttrMembers
        /// eq and ne.
        /// </summary>
        static void AddPatternsForAttribute(List<Pattern> container, string attrName, string directVirtualPropName, string indirectVirtualPropertyName)
        {
            // The placeholder is built from the same parameter name that
            // DNAttributePattern.TryCreateCriteria later looks up in the context. That is how the
            // matched value reaches the criteria.
            var placeholder = DetectPatternContext.BuildPlaceholder(DNAttributePattern.ValueParamName);
            var equalComponent = LdapFilterComponent.CreateEqualComponent(attrName, placeholder);

            // "(attrName=%value%)", message.Include attrName eq 'value'
            var patternInfo = new PatternInfo(TreeNode<LdapFilterComponent>.CreateRootNode(equalComponent), false, false, TombstoneAllowability.Everywhere);
            // No value is passed here, so the pattern reads it from the placeholder. The presence
            // patterns below pass a fixed boolean instead.
            var pattern = new DNAttributePattern(patternInfo, directVirtualPropName, compareOperator: "eq");
            container.Add(pattern);

            // !attrName=%value%, message.Exclude attrName eq 'value'
            var notNodeInfo = LdapFilterComponent.CreateNotComponent();
            var notEqualzNode = TreeNode<LdapFilterComponent>.CreateRootNode(notNodeInfo);
            notEqualzNode.CreateAndAddAsChild(equalComponent);
            patternInfo = new PatternInfo(notEqualzNode, false, false, TombstoneAllowability.Everywhere);
            pattern = new DNAttributePattern(patternInfo, directVirtualPropName, compareOperator: "ne");
            container.Add(pattern);

            // attrName=*, message.Include attrName empty 'false'
            var presentComponent = LdapFilterComponent.CreatePresentComponent(attrName);
            patternInfo = new PatternInfo(TreeNode<LdapFilterComponent>.CreateRootNode(presentComponent), false, false, TombstoneAllowability.Everywhere);
            pattern = new DNAttributePattern(patternInfo, directVirtualPropName, compareOperator: "empty", value: false);
            container.Add(pattern);

            // !attrName=*, message.Include attrName empty 'true'
            notNodeInfo = LdapFilterComponent.CreateNotComponent();
            var notPresentNode = TreeNode<LdapFilterComponent>.CreateRootNode(notNodeInfo);
            notPresentNode.CreateAndAddAsChild(presentComponent);
            patternInfo = new PatternInfo(notPresentNode, false, false, TombstoneAllowability.Everywhere);
            pattern = new DNAttributePattern(patternInfo, directVirtualPropName, compareOperator: "empty", value: true);
            container.Add(pattern);

            // Both null and empty strings skip the two extensible-match patterns. Only the direct
            // property then gets patterns.
            if (!string.IsNullOrEmpty(indirectVirtualPropertyName))
            {
                // (attrName:1.2.840.113556.1.4.1941:=%value%), message.Include attrName eq 'value'
                var extensibleMatchComponent = LdapFilterComponent.CreateExtensibleMatchComponent(attrName, false, "1.2.840.113556.1.4.1941", placeholder);
                patternInfo = new PatternInfo(TreeNode<LdapFilterComponent>.CreateRootNode(extensibleMatchComponent), false, false, TombstoneAllowability.Everywhere);
                pattern = new DNAttributePattern(patternInfo, indirectVirtualPropertyName, compareOperator: "eq");
                container.Add(pattern);

                // !(attrName:1.2.840.113556.1.4.1941:=%value%), message.Exclude attrName eq 'value'
                notNodeInfo = LdapFilterComponent.CreateNotComponent();
                var notExtesibleMatchNode = TreeNode<LdapFilterComponent>.CreateRootNode(notNodeInfo);
                notExtesibleMatchNode.CreateAndAddAsChild(extensibleMatchComponent);
                patternInfo = new PatternInfo(notExtesibleMatchNode, false, false, TombstoneAllowability.Everywhere);
                pattern = new DNAttributePattern(patternInfo, indirectVirtualPropertyName, compareOperator: "ne");
                container.Add(pattern);
            }
        }

    }
}
