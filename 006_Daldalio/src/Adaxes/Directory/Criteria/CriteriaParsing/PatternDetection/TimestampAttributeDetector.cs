/*
 * Recognises LDAP filter shapes on timestamp attributes and turns them into timestamp criteria
 * operators such as isNever, isUnspecified, ranges and relative-date comparisons. The static
 * constructor builds the pattern list once. Each Detect call wraps that shared list and PreCheck
 * in a new PatternDetector, so no per-call state is kept here. PreCheck only lets a tree through
 * if at least one match in it is on an attribute that the schema types as a timestamp. Patterns
 * are sorted by weight, heaviest first, so attribute-specific and more elaborate shapes are listed
 * before the generic ones that share their tree.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection;

internal class TimestampAttributeDetector
{
    /// <summary>
    /// Filled once by InitializePatterns and only read afterwards; both Detect methods share this
    /// same list.
    /// </summary>
    private static List<Pattern> patterns;

    static TimestampAttributeDetector()
    {
        InitializePatterns();
    }

    public static Criteria DetectDirectly(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
    {
        var patternDetector = new PatternDetector(patterns, PreCheck);

        return patternDetector.DetectDirectly(treeNode, context);
    }

    public static Criteria DetectAsPartOfAndOrComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
    {
        var patternDetector = new PatternDetector(patterns, PreCheck);

        return patternDetector.DetectAsPartOfAndOrComponent(treeNode, context);
    }

    private static bool PreCheck(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
    {
        // FindNode returns a node whose component satisfies the predicate, and null means none was
        // found. Non-match components and attributes the schema does not know are skipped, not
        // treated as errors.
        var timestampComponent = treeNode.FindNode(component =>
        {
            if (component.ComponentType != LdapFilterComponentType.Match)
            {
                return false;
            }

            var attributeType = context.Context.Schema.TryGetAttributeType(component.AttributeName);

            if (attributeType == null)
            {
                return false;
            }

            return attributeType.Syntax.Type == SyntaxType.Timestamp;
        });

        return timestampComponent != null;
    }

    private static void InitializePatterns()
    {
        // The placeholder names are the parameter names the patterns later read back, for example
        // the attribute name and the compared value.
        var attributeParam = DetectPatternContext.BuildPlaceholder("AttributeName");
        var valueParam = DetectPatternContext.BuildPlaceholder("Value");

        patterns = new List<Pattern>();

        // For pwdLastSet only, (attr=0) means isNever. The extra weight puts it ahead of the
        // generic isUnspecified pattern for the same single-match tree, which excludes pwdLastSet.
        var pattern = new TimestampAttributePattern(
            new PatternInfo(TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateMatchingComponent(attributeParam,
                LdapMatchingType.EqualityMatch, TimestampAttributePatternBase.UnspecifiedValue)),
                doesNotSupportPermutations: false,
                additionalWeight: 1),
            TimestampAttributePatternBase.IsNeverOperator, 
            applicableFor: new[] { "pwdLastSet" });
        patterns.Add(pattern);

        // OR of "attribute absent" and "attribute equals UnspecifiedValue". For the three listed
        // attributes this means isNever, as the comment below shows.
        var innerPattern = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateOrComponent());
        var notComponent = LdapFilterComponent.CreateNotComponent();
        var notNode = innerPattern.CreateAndAddAsChild(notComponent);

        var comparisonComponent = LdapFilterComponent.CreatePresentComponent(attributeParam);
        notNode.CreateAndAddAsChild(comparisonComponent);

        var matchingComponent = LdapFilterComponent.CreateMatchingComponent(attributeParam, LdapMatchingType.EqualityMatch,
            TimestampAttributePatternBase.UnspecifiedValue);
        innerPattern.CreateAndAddAsChild(matchingComponent);

        // !(badPasswordTime=*) OR badPasswordTime=0
        pattern = new TimestampAttributePattern(new PatternInfo(innerPattern, additionalWeight: 1),
            TimestampAttributePatternBase.IsNeverOperator,
            applicableFor: new[] { "badPasswordTime", "lockoutTime", "lastLogonTimestamp" });
        patterns.Add(pattern);

        // (attr=NeverValue) maps to isNever for timestamp attributes outside the four special
        // ones.
        pattern = new TimestampAttributePattern(new PatternInfo(
                TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateMatchingComponent(attributeParam,
                    LdapMatchingType.EqualityMatch, TimestampAttributePatternBase.NeverValue))),
            TimestampAttributePatternBase.IsNeverOperator, 
            notApplicableFor: new[] { "lastLogonTimestamp", "badPasswordTime", "pwdLastSet", "lockoutTime" });
        patterns.Add(pattern);

        // The same (attr=0) tree as the pwdLastSet pattern, without the weight bonus, covering
        // every other timestamp attribute outside the four special ones as isUnspecified.
        pattern = new TimestampAttributePattern(new PatternInfo(
                TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateMatchingComponent(attributeParam,
                    LdapMatchingType.EqualityMatch, TimestampAttributePatternBase.UnspecifiedValue))),
            TimestampAttributePatternBase.IsUnspecifiedOperator, 
            notApplicableFor: new[] { "lastLogonTimestamp", "badPasswordTime", "pwdLastSet", "lockoutTime" });
        patterns.Add(pattern);

        // A new OR tree with the same shape as the one above. For attributes outside the special
        // four, "absent or zero" means isUnspecified.
        innerPattern = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateOrComponent());
        notComponent = LdapFilterComponent.CreateNotComponent();
        notNode = innerPattern.CreateAndAddAsChild(notComponent);

        comparisonComponent = LdapFilterComponent.CreatePresentComponent(attributeParam);
        notNode.CreateAndAddAsChild(comparisonComponent);

        matchingComponent = LdapFilterComponent.CreateMatchingComponent(attributeParam, LdapMatchingType.EqualityMatch,
            TimestampAttributePatternBase.UnspecifiedValue);
        innerPattern.CreateAndAddAsChild(matchingComponent);

        pattern = new TimestampAttributePattern(new PatternInfo(innerPattern), TimestampAttributePatternBase.IsUnspecifiedOperator, 
            notApplicableFor: new[] { "lastLogonTimestamp", "badPasswordTime", "pwdLastSet", "lockoutTime" });
        patterns.Add(pattern);

        // A plain (attr<=value) counts as "unspecified or less than". The base class turns this
        // into an OR of eq unspecified and lt value.
        pattern = new TimestampAttributePattern(new PatternInfo(TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateMatchingComponent(
            attributeParam, LdapMatchingType.LessOrEqual, valueParam))), TimestampAttributePatternBase.IsUnspecifiedOrLessThanOperator);
        patterns.Add(pattern);

        // (&(!(attr=0))(attr<=value)). The same tree instance serves both the next two patterns;
        // PatternInfo builds new nodes for permutations rather than changing it.
        innerPattern = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
        notComponent = LdapFilterComponent.CreateNotComponent();
        notNode = innerPattern.CreateAndAddAsChild(notComponent);
        matchingComponent = LdapFilterComponent.CreateMatchingComponent(attributeParam, LdapMatchingType.EqualityMatch,
            TimestampAttributePatternBase.UnspecifiedValue);
        notNode.CreateAndAddAsChild(matchingComponent);

        comparisonComponent = LdapFilterComponent.CreateMatchingComponent(attributeParam, LdapMatchingType.LessOrEqual, valueParam);
        innerPattern.CreateAndAddAsChild(comparisonComponent);

        // The +1 weight puts occurredMoreThan ahead of the plain lt pattern that uses the
        // identical tree.
        pattern = new TimestampAttributePattern(new PatternInfo(innerPattern, additionalWeight: 1), "occurredMoreThan");
        patterns.Add(pattern);

        pattern = new TimestampAttributePattern(new PatternInfo(innerPattern), "lt");
        patterns.Add(pattern);

        // Each relative-date pattern gets its own min/max tree and allows value references. These
        // four tie with each other in weight, and only between is lighter.
        pattern = new TimestampAttributePattern(new PatternInfo(CreateMinMaxFilter(), true, additionalWeight: 1), "occurredAgo");
        patterns.Add(pattern);

        pattern = new TimestampAttributePattern(new PatternInfo(CreateMinMaxFilter(), true, additionalWeight: 1), "occurredLessThan");
        patterns.Add(pattern);

        pattern = new TimestampAttributePattern(new PatternInfo(CreateMinMaxFilter(), true, additionalWeight: 1), "willOccurInLessThan");
        patterns.Add(pattern);
        
        pattern = new TimestampAttributePattern(new PatternInfo(CreateMinMaxFilter(), true, additionalWeight: 1), "willOccurIn");
        patterns.Add(pattern);

        pattern = new TimestampAttributePattern(new PatternInfo(CreateMinMaxFilter()), "between");
        patterns.Add(pattern);

        // (attr>=constValue)
        pattern = new TimestampAttributePattern(new PatternInfo(TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateMatchingComponent(
            attributeParam, LdapMatchingType.GreaterOrEqual, valueParam))), TimestampAttributePatternBase.IsNeverOrGreaterThanOperator);
        // Unlike the OR patterns above, this single comparison carries no extra weight.
        patterns.Add(pattern);

        // (&(attr>=constValue)(!(attr=9223372036854775807)))
        innerPattern = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

        comparisonComponent = LdapFilterComponent.CreateMatchingComponent(attributeParam, LdapMatchingType.GreaterOrEqual, valueParam);
        innerPattern.CreateAndAddAsChild(comparisonComponent);

        notComponent = LdapFilterComponent.CreateNotComponent();
        notNode = innerPattern.CreateAndAddAsChild(notComponent);
        matchingComponent = LdapFilterComponent.CreateMatchingComponent(attributeParam, LdapMatchingType.EqualityMatch,
            TimestampAttributePatternBase.NeverValue);
        notNode.CreateAndAddAsChild(matchingComponent);

        // As with occurredMoreThan, the weight bonus places willOccurInMoreThan ahead of gt on the
        // shared tree.
        pattern = new TimestampAttributePattern(new PatternInfo(innerPattern, additionalWeight: 1), "willOccurInMoreThan");
        patterns.Add(pattern);

        pattern = new TimestampAttributePattern(new PatternInfo(innerPattern), "gt");
        patterns.Add(pattern);

        // Sorts heaviest first. List.Sort is not stable, so patterns with equal weight, such as
        // the four relative-date ones, may not keep the order in which they were added.
        patterns.Sort((p1, p2) => p2.PatternInfo.Weight.CompareTo(p1.PatternInfo.Weight));
    }

    private static TreeNode<LdapFilterComponent> CreateMinMaxFilter()
    {
        // Builds (&(attr>=min)(attr<=max)) with its own placeholder objects each time it is
        // called.
        var attributeParam = DetectPatternContext.BuildPlaceholder("AttributeName");
        var minParam = DetectPatternContext.BuildPlaceholder("MinValue");
        var maxParam = DetectPatternContext.BuildPlaceholder("MaxValue");

        var returnValue = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());
        returnValue.CreateAndAddAsChild(LdapFilterComponent.CreateMatchingComponent(attributeParam, LdapMatchingType.GreaterOrEqual, minParam));
        returnValue.CreateAndAddAsChild(LdapFilterComponent.CreateMatchingComponent(attributeParam, LdapMatchingType.LessOrEqual, maxParam));

        return returnValue;
    }
}
