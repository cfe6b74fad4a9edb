/*
 * Rewrites LDAP filter shapes into criteria through a static list of templates run by
 * PatternDetector, whose pre-check always passes. Three templates recover operators that LDAP
 * lacks: (&(!(a=v))(a>=v)) becomes gt, (&(!(a=v))(a<=v)) becomes lt, and (|(!(a=v))(!(a=*)))
 * becomes ne, where a and v are captured placeholders. The remaining templates map bit tests on
 * Exchange attributes to boolean virtual attributes. Some flags count as enabled when clear and
 * others when set. Unlike AccountOptionsDetector, this list is not sorted by weight.
 */
using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection;

internal static class AttributeOperatorDetector
{
    /// <summary>
    /// Built once when the type is initialised, and shared by every detection call.
    /// </summary>
    private static List<Pattern> patterns = CreatePatterns();

    public static Criteria? DetectDirectly(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
    {
        return new PatternDetector(patterns, PreCheck).DetectDirectly(treeNode, context);
    }

    /// <summary>
    /// Always true, so every node is tried against every template.
    /// </summary>
    private static bool PreCheck(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
    {
        return true;
    }

    private static List<Pattern> CreatePatterns()
    {
        var patterns = new List<Pattern>();

        var attrPlaceholder = DetectPatternContext.BuildPlaceholder("AttributeName");
        var valuePlaceholder = DetectPatternContext.BuildPlaceholder("Value");

        // Greater-or-equal without equality means strictly greater. For example, (&(!(x=5))(x>=5))
        // gives x gt 5. Both components use the same attribute and value placeholders.
        var treeNode1 = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
        var treeNode11 = treeNode1.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent());
        var filter1 = LdapFilterComponent.CreateMatchingComponent(attrPlaceholder, LdapMatchingType.EqualityMatch, valuePlaceholder);
        treeNode11.CreateAndAddAsChild(filter1);
        var filter2 = LdapFilterComponent.CreateMatchingComponent(attrPlaceholder, LdapMatchingType.GreaterOrEqual, valuePlaceholder);
        treeNode1.CreateAndAddAsChild(filter2);

        Pattern pattern = new AttributeGenericPattern(new PatternInfo(treeNode1), "gt");
        patterns.Add(pattern);

        // This is the mirror of the gt template: less-or-equal without equality means strictly
        // less.
        var treeNode2 = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
        var treeNode21 = treeNode2.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent());
        var filter3 = LdapFilterComponent.CreateMatchingComponent(attrPlaceholder, LdapMatchingType.EqualityMatch, valuePlaceholder);
        treeNode21.CreateAndAddAsChild(filter3);
        var filter4 = LdapFilterComponent.CreateMatchingComponent(attrPlaceholder, LdapMatchingType.LessOrEqual, valuePlaceholder);
        treeNode2.CreateAndAddAsChild(filter4);

        pattern = new AttributeGenericPattern(new PatternInfo(treeNode2), "lt");
        patterns.Add(pattern);

        // Either the value differs or the attribute is absent, so objects without the attribute
        // also satisfy ne.
        var treeNode3 = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateOrComponent());
        var treeNode31 = treeNode3.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent());
        treeNode31.CreateAndAddAsChild(LdapFilterComponent.CreateEqualComponent(attrPlaceholder, valuePlaceholder));
        var treeNode32 = treeNode3.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent());
        treeNode32.CreateAndAddAsChild(LdapFilterComponent.CreatePresentComponent(attrPlaceholder));

        pattern = new AttributeGenericPattern(new PatternInfo(treeNode3), "ne");
        patterns.Add(pattern);

        // Bit 0x0004 of msExchOmaAdminWirelessEnable works inverted here. A clear bit or a missing
        // attribute is paired with adm-SearchAttrActiveSyncEnabled eq true, and a set bit with
        // false.
        pattern = new DummyPattern(new PatternInfo(CreateBitNotSetFilter("msExchOmaAdminWirelessEnable", 0x0004)),
            "adm-SearchAttrActiveSyncEnabled", "eq", true, "*");
        patterns.Add(pattern);

        pattern = new DummyPattern(new PatternInfo(CreateBitSetFilter("msExchOmaAdminWirelessEnable", 0x0004)),
            "adm-SearchAttrActiveSyncEnabled", "eq", false, "*");
        patterns.Add(pattern);

        // msExchELCMailboxFlags bit 0x8 works directly: a set bit is paired with true, and a clear
        // bit or a missing attribute with false.
        pattern = new DummyPattern(new PatternInfo(CreateBitSetFilter("msExchELCMailboxFlags", 0x8)),
            "adm-SearchAttrLitigationHoldEnabled", "eq", true, "*");
        patterns.Add(pattern);

        pattern = new DummyPattern(new PatternInfo(CreateBitNotSetFilter("msExchELCMailboxFlags", 0x8)),
            "adm-SearchAttrLitigationHoldEnabled", "eq", false, "*");
        patterns.Add(pattern);

        // Bit 0x0008 of msExchOmaAdminWirelessEnable is inverted, like the 0x0004 bit: clear means
        // true.
        pattern = new DummyPattern(new PatternInfo(CreateBitNotSetFilter("msExchOmaAdminWirelessEnable", 0x0008)),
            "adm-SearchAttrOwaForDevicesEnabled", "eq", true, "*");
        patterns.Add(pattern);

        pattern = new DummyPattern(new PatternInfo(CreateBitSetFilter("msExchOmaAdminWirelessEnable", 0x0008)),
            "adm-SearchAttrOwaForDevicesEnabled", "eq", false, "*");
        patterns.Add(pattern);

        // msExchELCMailboxFlags bit 0x1 works directly, like 0x8.
        pattern = new DummyPattern(new PatternInfo(CreateBitSetFilter("msExchELCMailboxFlags", 0x1)),
            "adm-SearchAttrRetentionHoldEnabled", "eq", true, "*");
        patterns.Add(pattern);

        pattern = new DummyPattern(new PatternInfo(CreateBitNotSetFilter("msExchELCMailboxFlags", 0x1)),
            "adm-SearchAttrRetentionHoldEnabled", "eq", false, "*");
        patterns.Add(pattern);

        // Bit 0x0001 of msExchUMEnabledFlags works directly: a set bit is paired with true.
        pattern = new DummyPattern(new PatternInfo(CreateBitSetFilter("msExchUMEnabledFlags", 0x0001)),
            "adm-SearchAttrUnifiedMessagingEnabled", "eq", true, "*");
        patterns.Add(pattern);

        pattern = new DummyPattern(new PatternInfo(CreateBitNotSetFilter("msExchUMEnabledFlags", 0x0001)),
            "adm-SearchAttrUnifiedMessagingEnabled", "eq", false, "*");
        patterns.Add(pattern);

        return patterns;
    }

    /// <summary>
    /// Builds a single bitwise AND match component that matches when the flag bit is set.
    /// </summary>
    private static TreeNode<LdapFilterComponent> CreateBitSetFilter(string attribute, int flag)
    {
        var node = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateBitAndMatchComponent(attribute, flag));
        return node;
    }

    /// <summary>
    /// Builds an Or of "attribute absent" and "bit not set", so objects lacking the attribute count
    /// as having the bit clear.
    /// </summary>
    private static TreeNode<LdapFilterComponent> CreateBitNotSetFilter(string attribute, int flag)
    {
        var node = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateOrComponent());
        node.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent()).CreateAndAddAsChild(LdapFilterComponent.CreatePresentComponent(attribute));
        node.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent()).CreateAndAddAsChild(LdapFilterComponent.CreateBitAndMatchComponent(attribute, flag));

        return node;
    }
}
