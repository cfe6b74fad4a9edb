/*
 * Recognizes LDAP filter shapes that classify computer accounts and turns each into a criteria
 * item on adm-SearchAttrComputerType with operator eq, for the object type computer. The static
 * list of patterns is built once, when the type is initialized. Bit-match tests of
 * userAccountControl for the server-trust and partial-secrets flags map to dc and rodc. AND trees
 * that combine a negated server-trust test with an operatingSystem substring test on server, or
 * with its negation, map to server and workstation. Each Detect call wraps that shared list and
 * PreCheck in a new PatternDetector, and PreCheck turns away trees that have no suitable
 * userAccountControl match.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
	internal static class ComputerTypeDetector
	{
        /// <summary>
        /// The pattern list is the static field built once; only the detector object is new for
        /// each call.
        /// </summary>
        public static Criteria DetectDirectly(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
        {
            PatternDetector detector = new PatternDetector(patterns, PreCheck);
            return detector.DetectDirectly(treeNode, context);
        }

        /// <summary>
        /// Same setup as DetectDirectly; the only difference is which PatternDetector entry point
        /// is called.
        /// </summary>
        public static Criteria DetectAsPartOfAndOrComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
        {
            PatternDetector detector = new PatternDetector(patterns, PreCheck);
            return detector.DetectAsPartOfAndOrComponent(treeNode, context);
        }

        /// <summary>
        /// Quick filter run before any pattern is tried. It returns true only if some node in the
        /// tree is a Match on userAccountControl (the name is compared ignoring case) that uses
        /// extensible or equality matching. Every pattern here contains a bit-match test of
        /// userAccountControl, so a tree without such a node is rejected before the pattern walk.
        /// </summary>
        private static bool PreCheck(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
        {
            return treeNode.FindNode(component => StringComparer.OrdinalIgnoreCase.Equals(component.AttributeName, "userAccountControl") && component.ComponentType == LdapFilterComponentType.Match && (component.MatchingType == LdapMatchingType.ExtensibleMatch || component.MatchingType == LdapMatchingType.EqualityMatch)) != null;
        }

        /// <summary>
        /// Collects two patterns each for dc, rodc, server and workstation, eight in all, and
        /// orders them by descending Weight. All eight are made by CreatePattern with identical
        /// PatternInfo settings.
        /// </summary>
        private static List<Pattern> CreatePatterns()
        {
            List<Pattern> result = new List<Pattern>();

            result.AddRange(CreatePatterns(ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT, "dc"));
            result.AddRange(CreatePatterns(ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT, "rodc"));
            result.AddRange(CreateServerPatterns());
            result.AddRange(CreateWorkstationPatterns());
            result.Sort((p1, p2) => p2.PatternInfo.Weight.CompareTo(p1.PatternInfo.Weight));
            return result;
        }

        /// <summary>
        /// For one flag this builds both a bit-OR and a bit-AND test of userAccountControl. With a
        /// single-bit mask the two rules select the same objects, so a filter written either way
        /// maps to the same value.
        /// </summary>
        private static Pattern[] CreatePatterns(ADS_USER_FLAG_ENUM flag, string value)
        {
            LdapFilterComponent component1 = LdapFilterComponent.CreateBitOrMatchComponent("userAccountControl", (int)flag);
            LdapFilterComponent component2 = LdapFilterComponent.CreateBitAndMatchComponent("userAccountControl", (int)flag);
            return new Pattern[]{CreatePattern(component1, value), CreatePattern(component2, value)};
        }

        private static Pattern[] CreateServerPatterns()
        {
            // The three-part substring value (empty, server, empty) is shared by both trees below.
            string[] value = new string[] {string.Empty, serverValueSubstring, string.Empty};
            // First tree: AND of NOT(bit-AND server-trust test) and the operatingSystem substring
            // test. It describes an account without the server-trust flag whose operatingSystem
            // matches the server substring.
            TreeNode<LdapFilterComponent> node = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
            node.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent()).CreateAndAddAsChild(LdapFilterComponent.CreateBitAndMatchComponent("userAccountControl", (int)ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT));
            node.CreateAndAddAsChild(LdapFilterComponent.CreateSubstringComponent("operatingSystem", value));
            Pattern pattern1 = CreatePattern(node, serverValueSubstring);
            // The second tree repeats the first with a bit-OR test, mirroring the two variants
            // made for dc and rodc.
            TreeNode<LdapFilterComponent> node2 = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
            node2.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent()).CreateAndAddAsChild(LdapFilterComponent.CreateBitOrMatchComponent("userAccountControl", (int)ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT));
            node2.CreateAndAddAsChild(LdapFilterComponent.CreateSubstringComponent("operatingSystem", value));
            Pattern pattern2 = CreatePattern(node2, serverValueSubstring);
            return new Pattern[]{pattern1, pattern2};
        }

        private static IEnumerable<Pattern> CreateWorkstationPatterns()
        {
            string[] value = new string[] {string.Empty, serverValueSubstring, string.Empty};
            TreeNode<LdapFilterComponent> node = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
            node.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent()).CreateAndAddAsChild(LdapFilterComponent.CreateBitAndMatchComponent("userAccountControl", (int)ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT));
            // Unlike the server trees, the substring test is also wrapped in NOT. So workstation
            // means neither a server-trust account nor an operatingSystem matching the server
            // substring.
            node.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent()).CreateAndAddAsChild(LdapFilterComponent.CreateSubstringComponent("operatingSystem", value));
            Pattern pattern1 = CreatePattern(node, "workstation");
            TreeNode<LdapFilterComponent> node2 = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
            node2.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent()).CreateAndAddAsChild(LdapFilterComponent.CreateBitOrMatchComponent("userAccountControl", (int)ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT));
            node2.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent()).CreateAndAddAsChild(LdapFilterComponent.CreateSubstringComponent("operatingSystem", value));
            Pattern pattern2 = CreatePattern(node2, "workstation");
            return new Pattern[]{pattern1, pattern2};
        }

        /// <summary>
        /// A single component becomes the root of a one-node tree.
        /// </summary>
        private static Pattern CreatePattern(LdapFilterComponent component, string value)
        {
            return CreatePattern(TreeNode<LdapFilterComponent>.CreateRootNode(component), value);
        }

        private static Pattern CreatePattern(TreeNode<LdapFilterComponent> node, string value)
        {
            // Every pattern yields the same criteria shape, adm-SearchAttrComputerType eq value on
            // computer objects; only the filter tree and the value differ.
            return new DummyPattern(new PatternInfo(node, false, false, TombstoneAllowability.Everywhere, 0), "adm-SearchAttrComputerType", "eq", value, "computer");
        }

        /// <summary>
        /// This is a const, so its value is ready when the static patterns field is initialized,
        /// whatever the field order.
        /// </summary>
        private const string serverValueSubstring = "server";
        /// <summary>
        /// Built once by the type initializer and shared by every detector created in
        /// DetectDirectly and DetectAsPartOfAndOrComponent.
        /// </summary>
        private static readonly List<Pattern> patterns = CreatePatterns();
    }
}
