/*
 * Recognises LDAP filters that test user account options through userAccountControl and turns them
 * into criteria. The filter templates are built once into a static list, and each call runs a new
 * PatternDetector over that list, either on the node itself or as part of an And/Or component. A
 * pre-check skips detection unless the node's tree holds a match component on userAccountControl.
 * The templates cover "change password at logon", bitwise AND and OR matches on a captured mask,
 * their negations, and negations guarded by a presence test. The list is kept sorted by weight,
 * highest first.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection;

internal static class AccountOptionsDetector
{
    /// <summary>
    /// Filled once when the type is initialised. Both entry points share this list, and only read
    /// it.
    /// </summary>
    private readonly static List<Pattern> patterns = CreatePatterns();

    public static Criteria? DetectDirectly(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
    {
        return new PatternDetector(patterns, PreCheck).DetectDirectly(treeNode, context);
    }

    public static Criteria? DetectAsPartOfAndOrComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
    {
        return new PatternDetector(patterns, PreCheck).DetectAsPartOfAndOrComponent(treeNode, context);
    }

    /// <summary>
    /// Returns true when FindNode locates a match component whose attribute is userAccountControl,
    /// compared ignoring case. Filters without such a component skip detection.
    /// </summary>
    private static bool PreCheck(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
    {
        static bool CheckComponent(LdapFilterComponentInfo component)
        {
            var comparer = StringComparer.OrdinalIgnoreCase;
            return component.ComponentType == LdapFilterComponentType.Match
                && comparer.Equals(component.AttributeName, "userAccountControl");
        }
        return treeNode.FindNode(CheckComponent) != null;
    }

    private static List<Pattern> CreatePatterns()
    {
        // This placeholder stands for the bit mask in the filter. AccountOptionsPattern reads it
        // back during detection and splits it into flags.
        var valuePlaceholder = DetectPatternContext.BuildPlaceholder("Value");
        var patterns = new List<Pattern>();

        // Builds (&(!(userAccountControl:1.2.840.113556.1.4.803:=N))(pwdLastSet=0)), where N is
        // the "don't expire password" flag and the OID is the bitwise AND matching rule. It means
        // the password can expire and pwdLastSet is zero.
        var treeNode1 = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
        var treeNode11 = treeNode1.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent());
        var extensibleMatchFilter = LdapFilterComponent.CreateExtensibleMatchComponent("userAccountControl", false,
            "1.2.840.113556.1.4.803", ((int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD).ToString());
        treeNode11.CreateAndAddAsChild(extensibleMatchFilter);
        var pwdLastSetFilter = LdapFilterComponent.CreateMatchingComponent("pwdLastSet", LdapMatchingType.EqualityMatch, "0");
        treeNode1.CreateAndAddAsChild(pwdLastSetFilter);

        // This template maps to a single virtual attribute, adm-SearchAttrChangePasswordAtLogon,
        // compared eq to true.
        var pattern = new AccountOptionsPattern(new PatternInfo(treeNode1), "adm-SearchAttrChangePasswordAtLogon");
        patterns.Add(pattern);

        // This bitwise AND component is reused by the plain template and by the negated and
        // guarded templates below.
        var bitAndMatchFilter = LdapFilterComponent.CreateExtensibleMatchComponent(
            "userAccountControl", false, "1.2.840.113556.1.4.803", valuePlaceholder);

        // Bitwise AND means every flag in the mask is set, so each matched flag becomes true and
        // the items are joined with And. For example, a mask of 2 gives a single item: the account
        // is disabled.
        pattern = new AccountOptionsPattern(new PatternInfo(TreeNode<LdapFilterComponent>.CreateRootNode(bitAndMatchFilter)),
            true, LogicalOperator.And);
        patterns.Add(pattern);

        // The OID ending in 804 is the bitwise OR matching rule: it matches when any bit of the
        // mask is set.
        var bitOrMatchFilter = LdapFilterComponent.CreateExtensibleMatchComponent(
            "userAccountControl", false, "1.2.840.113556.1.4.804", valuePlaceholder);

        // Bitwise OR means any flag is set, so the items are true and joined with Or.
        pattern = new AccountOptionsPattern(new PatternInfo(TreeNode<LdapFilterComponent>.CreateRootNode(bitOrMatchFilter)),
            true, LogicalOperator.Or);
        patterns.Add(pattern);

        // Negated AND: not all flags are set; matched flags become false and, the negation
        // swapping the operator, are joined with Or (negated OR: none is set, joined with And).
        var treeNode2 = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateNotComponent());
        treeNode2.CreateAndAddAsChild(bitAndMatchFilter);

        pattern = new AccountOptionsPattern(new PatternInfo(treeNode2),
            false, LogicalOperator.Or);
        patterns.Add(pattern);

        var treeNode3 = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateNotComponent());
        treeNode3.CreateAndAddAsChild(bitOrMatchFilter);

        pattern = new AccountOptionsPattern(new PatternInfo(treeNode3),
            false, LogicalOperator.And);
        patterns.Add(pattern);

        // These are the same negations as above, wrapped in an And with a presence test on
        // userAccountControl. They produce the same criteria as the unguarded forms.
        var treeNode4 = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
        treeNode4.CreateAndAddAsChild(LdapFilterComponent.CreatePresentComponent("userAccountControl"));
        treeNode4.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent()).CreateAndAddAsChild(bitAndMatchFilter);

        pattern = new AccountOptionsPattern(new PatternInfo(treeNode4),
            false, LogicalOperator.Or);
        patterns.Add(pattern);

        var treeNode5 = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
        treeNode5.CreateAndAddAsChild(LdapFilterComponent.CreatePresentComponent("userAccountControl"));
        treeNode5.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent()).CreateAndAddAsChild(bitOrMatchFilter);

        pattern = new AccountOptionsPattern(new PatternInfo(treeNode5),
            false, LogicalOperator.And);
        patterns.Add(pattern);

        // Comparing p2 to p1 reverses the default ascending order, so the list runs from the
        // highest weight to the lowest.
        patterns.Sort((p1, p2) => p2.PatternInfo.Weight.CompareTo(p1.PatternInfo.Weight));

        return patterns;
    }
}
