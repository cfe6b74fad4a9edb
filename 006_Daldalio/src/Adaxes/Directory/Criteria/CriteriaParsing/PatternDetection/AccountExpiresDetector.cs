/*
 * Recognises LDAP filter subtrees that test the accountExpires attribute and maps each one to a
 * named criteria pattern. A fixed list of template trees is built once, when the type is first
 * used, and is then sorted by descending weight. Both public entry points create a PatternDetector
 * over that shared list and PreCheck, then pass it the filter node and the parsing context.
 * Templates hold placeholders (Value, MinValue, MaxValue) where a timestamp from the parsed filter
 * is expected. Several templates map to the same pattern name, so filters written in different
 * shapes can resolve to one criterion.
 */
namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection;

using Daldalio.Adaxes.Ldap.Filter;
using Utils;

/// <summary>
/// Every member is static, and the only state is the pattern list, which is read-only after it is
/// built.
/// </summary>
internal static class AccountExpiresDetector
{
  /// <summary>
  /// Templates use this spelling as written, while PreCheck compares attribute names against it
  /// case-insensitively.
  /// </summary>
  private const string attributeName = "accountExpires";

  /// <summary>
  /// Built once by the static initializer and shared by every detection call. CreatePatterns leaves
  /// it sorted by descending weight, and no code here changes it afterwards, so all callers see the
  /// same entries in the same order.
  /// </summary>
  private static readonly List<Pattern> patterns = CreatePatterns();


  public static Criteria DetectDirectly(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
  {
    // A new detector is built for each call, and only the pattern list and PreCheck are reused
    // between calls.
    return new PatternDetector(patterns, PreCheck).DetectDirectly(treeNode, context);
  }


  public static Criteria DetectAsPartOfAndOrComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
  {
    // This uses the same patterns and pre-check as DetectDirectly and differs only in the detector
    // method it calls, for a node that is one operand of an And or Or component.
    return new PatternDetector(patterns, PreCheck).DetectAsPartOfAndOrComponent(treeNode, context);
  }


  private static bool PreCheck(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
  {
    // Returns true when FindNode yields a Match component whose attribute equals accountExpires,
    // ignoring case, so "AccountExpires" or "ACCOUNTEXPIRES" also pass. It returns false when no
    // such node is found, which lets the detector drop filters that never mention the attribute.
    return treeNode.FindNode(c => c.ComponentType == LdapFilterComponentType.Match &&
      StringComparer.OrdinalIgnoreCase.Equals(c.AttributeName, attributeName)) != null;
  }


  private static List<Pattern> CreatePatterns()
  {
    // This one Value placeholder is shared by every single-value template below, while the min/max
    // templates get their own placeholders from AddMinMaxFilter.
    var valuePlaceholder = DetectPatternContext.BuildPlaceholder("Value");

    var patterns = new List<Pattern>();

    // Never
    {
      // The template is an Or of two equality matches, so accountExpires must equal NeverValue or
      // UnspecifiedValue, and it has no placeholder.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateOrComponent());

      var component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.NeverValue);
      treeNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.UnspecifiedValue);
      treeNode.CreateAndAddAsChild(component);

      // Both flags are false here, as in the other templates that carry no placeholder (isNotNever
      // and its range variant).
      var patternInfo = new PatternInfo(treeNode, false, false);
      var pattern = new AccountExpiresPattern(patternInfo, "isNever");
      patterns.Add(pattern);
    }

    // Not never
    {
      // The And combines NOT(Or of the two special values) with a presence test, so the attribute
      // must exist and must hold neither NeverValue nor UnspecifiedValue.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

      var component = LdapFilterComponent.CreateNotComponent();
      var subNode = treeNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateOrComponent();
      var subSubNode = subNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.NeverValue);
      subSubNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.UnspecifiedValue);
      subSubNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreatePresentComponent(attributeName);
      treeNode.CreateAndAddAsChild(component);

      var patternInfo = new PatternInfo(treeNode, false, false);
      var pattern = new AccountExpiresPattern(patternInfo, "isNotNever");
      patterns.Add(pattern);
    }

    // Not never (1)
    {
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

      // This is a second isNotNever template, written as a range whose two bounds are literal
      // strings rather than placeholders.
      var component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.GreaterOrEqual, "1");
      treeNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.LessOrEqual,
        "9223372036854775806");
      treeNode.CreateAndAddAsChild(component);

      var patternInfo = new PatternInfo(treeNode, false, false);
      var pattern = new AccountExpiresPattern(patternInfo, "isNotNever");
      patterns.Add(pattern);
    }

    // Has expired
    {
      // It first excludes NeverValue and UnspecifiedValue through NOT(Or), then requires
      // accountExpires <= Value, where Value is the placeholder for the filter's own timestamp.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

      var component = LdapFilterComponent.CreateNotComponent();
      var subNode = treeNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateOrComponent();
      var subSubNode = subNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.NeverValue);
      subSubNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.UnspecifiedValue);
      subSubNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.LessOrEqual,
        valuePlaceholder);
      treeNode.CreateAndAddAsChild(component);

      var patternInfo = new PatternInfo(treeNode, true, false);
      var pattern = new AccountExpiresPattern(patternInfo, "hasExpired");
      patterns.Add(pattern);
    }

    // Has expired (1)
    {
      // This shorter hasExpired variant excludes only UnspecifiedValue before the <= test. It is
      // the only template that passes 2 as the last PatternInfo argument, while the others pass 1
      // or leave that argument out.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

      var component = LdapFilterComponent.CreateNotComponent();
      var subNode = treeNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.UnspecifiedValue);
      subNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.LessOrEqual,
        valuePlaceholder);
      treeNode.CreateAndAddAsChild(component);

      var patternInfo = new PatternInfo(treeNode, true, false, TombstoneAllowability.Everywhere, 2);
      var pattern = new AccountExpiresPattern(patternInfo, "hasExpired");
      patterns.Add(pattern);
    }

    // Has not expired
    {
      // The Or accepts accountExpires equal to UnspecifiedValue, or accountExpires >= Value.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateOrComponent());

      var component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.UnspecifiedValue);
      treeNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.GreaterOrEqual,
        valuePlaceholder);
      treeNode.CreateAndAddAsChild(component);

      var patternInfo = new PatternInfo(treeNode, true, false);
      var pattern = new AccountExpiresPattern(patternInfo, "hasNotExpired");
      patterns.Add(pattern);
    }

    // Has not expired (1)
    {
      // The two equality matches sit in their own nested Or under the root Or. Because the nesting
      // is part of the template, this shape is kept as a separate entry from the flat variant (2).
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateOrComponent());

      var component = LdapFilterComponent.CreateOrComponent();
      var subNode = treeNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.NeverValue);
      subNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.UnspecifiedValue);
      subNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.GreaterOrEqual,
        valuePlaceholder);
      treeNode.CreateAndAddAsChild(component);

      var patternInfo = new PatternInfo(treeNode, true, false);
      var pattern = new AccountExpiresPattern(patternInfo, "hasNotExpired");
      patterns.Add(pattern);
    }

    // Has not expired (2)
    {
      // This is the flat form of (1), where NeverValue, UnspecifiedValue and >= Value are all
      // direct children of one Or.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateOrComponent());

      var component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.NeverValue);
      treeNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.UnspecifiedValue);
      treeNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.GreaterOrEqual,
        valuePlaceholder);
      treeNode.CreateAndAddAsChild(component);

      var patternInfo = new PatternInfo(treeNode, true, false);
      var pattern = new AccountExpiresPattern(patternInfo, "hasNotExpired");
      patterns.Add(pattern);
    }

    // Has not expired (3)
    {
      // NOT(accountExpires <= Value) stands for "strictly greater than Value", because LDAP
      // filters offer only <= and >= comparisons. That test is combined in an Or with the
      // UnspecifiedValue match.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateOrComponent());

      var component = LdapFilterComponent.CreateNotComponent();
      var subNode = treeNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.LessOrEqual,
        valuePlaceholder);
      subNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.UnspecifiedValue);
      treeNode.CreateAndAddAsChild(component);

      var patternInfo = new PatternInfo(treeNode, true, false);
      var pattern = new AccountExpiresPattern(patternInfo, "hasNotExpired");
      patterns.Add(pattern);
    }

    // Occurred more than
    {
      // The tree excludes both special values, then requires <= Value, the same shape as the first
      // hasExpired template but registered under different names.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

      var component = LdapFilterComponent.CreateNotComponent();
      var subNode = treeNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateOrComponent();
      var subSubNode = subNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.NeverValue);
      subSubNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.UnspecifiedValue);
      subSubNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.LessOrEqual,
        valuePlaceholder);
      treeNode.CreateAndAddAsChild(component);

      // This tree instance backs two patterns: occurredMoreThan, with the extra PatternInfo
      // arguments, and lt, without them. Any change to treeNode would therefore affect both.
      var patternInfo = new PatternInfo(treeNode, true, false, TombstoneAllowability.Everywhere, 1);
      var pattern = new AccountExpiresPattern(patternInfo, "occurredMoreThan");
      patterns.Add(pattern);

      patternInfo = new PatternInfo(treeNode, true, false);
      pattern = new AccountExpiresPattern(patternInfo, "lt");
      patterns.Add(pattern);
    }

    // Occurred more than (1)
    {
      // This variant excludes only UnspecifiedValue before the <= Value test, and again one tree
      // is shared by occurredMoreThan and lt.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

      var component = LdapFilterComponent.CreateNotComponent();
      var subNode = treeNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.UnspecifiedValue);
      subNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.LessOrEqual,
        valuePlaceholder);
      treeNode.CreateAndAddAsChild(component);

      var patternInfo = new PatternInfo(treeNode, true, false, TombstoneAllowability.Everywhere, 1);
      var pattern = new AccountExpiresPattern(patternInfo, "occurredMoreThan");
      patterns.Add(pattern);

      patternInfo = new PatternInfo(treeNode, true, false);
      pattern = new AccountExpiresPattern(patternInfo, "lt");
      patterns.Add(pattern);
    }

    // Less than
    {
      // The root is the single <= Value match itself, with no And or Or around it.
      var root = TreeNode<LdapFilterComponent>.CreateRootNode(
        LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.LessOrEqual, valuePlaceholder));

      var patternInfo = new PatternInfo(root, false, false);
      var pattern = new AccountExpiresPattern(patternInfo, "lt");
      patterns.Add(pattern);
    }

    // Occurred a while ago
    {
      // This has the same tree shape and PatternInfo arguments as occurredLessThan,
      // willOccurInLessThan and willOccurIn below. Only the name passed to AccountExpiresPattern
      // tells these templates apart.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

      AddMinMaxFilter(treeNode);

      var patternInfo = new PatternInfo(treeNode, true, false, TombstoneAllowability.Everywhere, 1);
      var pattern = new AccountExpiresPattern(patternInfo, "occurredAgo");
      patterns.Add(pattern);
    }

    // Occurred less than
    {
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

      AddMinMaxFilter(treeNode);

      var patternInfo = new PatternInfo(treeNode, true, false, TombstoneAllowability.Everywhere, 1);
      var pattern = new AccountExpiresPattern(patternInfo, "occurredLessThan");
      patterns.Add(pattern);
    }

    // Occurred less than (1)
    {
      // The children go into the root And in a fixed order: first the NOT(Or of NeverValue,
      // UnspecifiedValue) exclusion, then the two range bounds added by AddMinMaxFilter.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

      var subNode = treeNode.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent());

      var component = LdapFilterComponent.CreateOrComponent();
      var subSubNode = subNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.NeverValue);

      subSubNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.UnspecifiedValue);

      subSubNode.CreateAndAddAsChild(component);

      AddMinMaxFilter(treeNode);

      var patternInfo = new PatternInfo(treeNode, true, false, TombstoneAllowability.Everywhere, 1);
      var pattern = new AccountExpiresPattern(patternInfo, "occurredLessThan");
      patterns.Add(pattern);
    }

    // Will occur in less than
    {
      // This is the same bare min/max range as occurredAgo and occurredLessThan, registered as
      // willOccurInLessThan.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

      AddMinMaxFilter(treeNode);

      var patternInfo = new PatternInfo(treeNode, true, false, TombstoneAllowability.Everywhere, 1);
      var pattern = new AccountExpiresPattern(patternInfo, "willOccurInLessThan");
      patterns.Add(pattern);
    }

    // Will occur in less than (1)
    {
      // This is the willOccurInLessThan counterpart of "Occurred less than (1)": the special
      // values are excluded first, then the MinValue to MaxValue range is added.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

      var subNode = treeNode.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent());

      var component = LdapFilterComponent.CreateOrComponent();
      var subSubNode = subNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.NeverValue);

      subSubNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.UnspecifiedValue);

      subSubNode.CreateAndAddAsChild(component);

      AddMinMaxFilter(treeNode);

      var patternInfo = new PatternInfo(treeNode, true, false, TombstoneAllowability.Everywhere, 1);
      var pattern = new AccountExpiresPattern(patternInfo, "willOccurInLessThan");
      patterns.Add(pattern);
    }

    // Will occur in
    {
      // This is a bare min/max range again, registered as willOccurIn, with PatternInfo arguments
      // identical to the other range templates that carry the extra arguments.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

      AddMinMaxFilter(treeNode);

      var patternInfo = new PatternInfo(treeNode, true, false, TombstoneAllowability.Everywhere, 1);
      var pattern = new AccountExpiresPattern(patternInfo, "willOccurIn");
      patterns.Add(pattern);
    }

    // Will occur in more than
    {
      // This mirrors "Occurred more than" with >= Value in place of <= Value. One tree again backs
      // two patterns: willOccurInMoreThan, with the extra arguments, and gt, without them.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

      var component = LdapFilterComponent.CreateNotComponent();
      var subNode = treeNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateOrComponent();
      var subSubNode = subNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.NeverValue);
      subSubNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.UnspecifiedValue);
      subSubNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.GreaterOrEqual, valuePlaceholder);
      treeNode.CreateAndAddAsChild(component);

      var patternInfo = new PatternInfo(treeNode, true, false, TombstoneAllowability.Everywhere, 1);
      var pattern = new AccountExpiresPattern(patternInfo, "willOccurInMoreThan");
      patterns.Add(pattern);

      patternInfo = new PatternInfo(treeNode, true, false);
      pattern = new AccountExpiresPattern(patternInfo, "gt");
      patterns.Add(pattern);
    }

    // Will occur in more than (1)
    {
      // Unlike the other shorter variants, which drop NeverValue and keep UnspecifiedValue, this
      // one excludes only NeverValue before the >= Value test.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

      var component = LdapFilterComponent.CreateNotComponent();
      var subNode = treeNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch,
        TimestampAttributePatternBase.NeverValue);
      subNode.CreateAndAddAsChild(component);

      component = LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.GreaterOrEqual, valuePlaceholder);
      treeNode.CreateAndAddAsChild(component);

      var patternInfo = new PatternInfo(treeNode, true, false, TombstoneAllowability.Everywhere, 1);
      var pattern = new AccountExpiresPattern(patternInfo, "willOccurInMoreThan");
      patterns.Add(pattern);

      patternInfo = new PatternInfo(treeNode, true, false);
      pattern = new AccountExpiresPattern(patternInfo, "gt");
      patterns.Add(pattern);
    }

    // Is never or greater than
    {
      // The root is a single >= Value match, with no And or Or around it.
      var root = TreeNode<LdapFilterComponent>.CreateRootNode(
        LdapFilterComponent.CreateMatchingComponent(attributeName, LdapMatchingType.GreaterOrEqual, valuePlaceholder));

      var patternInfo = new PatternInfo(root, false, false);
      var pattern = new AccountExpiresPattern(patternInfo, "isNeverOrGreaterThan");
      patterns.Add(pattern);
    }

    // Between
    {
      // This is the same min/max tree shape as the occurred and will-occur range templates, but
      // both flags are false and the extra PatternInfo arguments are left out.
      var treeNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateAndComponent());

      AddMinMaxFilter(treeNode);

      var patternInfo = new PatternInfo(treeNode, false, false);
      var pattern = new AccountExpiresPattern(patternInfo, "between");
      patterns.Add(pattern);
    }

    // Descending order by weight
    patterns.Sort((p1, p2) => p2.PatternInfo.Weight.CompareTo(p1.PatternInfo.Weight));

    // The comparer puts p2 before p1, so higher weights come first. List.Sort is not stable, so
    // templates with equal Weight may not keep the order in which they were added above. If two
    // such templates need a fixed precedence, they need different weights.
    return patterns;
  }


  /// <summary>
  /// Appends two children to parent, in this order: accountExpires &gt;= MinValue, then
  /// accountExpires &lt;= MaxValue. Under an And parent, as every caller here passes, this forms an
  /// inclusive range. The placeholders are built anew on each call, so each range template gets its
  /// own instances, unlike the shared Value placeholder.
  /// </summary>
  private static void AddMinMaxFilter(TreeNode<LdapFilterComponent> parent)
  {
    var minValuePlaceholder = DetectPatternContext.BuildPlaceholder("MinValue");
    var maxValuePlaceholder = DetectPatternContext.BuildPlaceholder("MaxValue");

    parent.CreateAndAddAsChild(LdapFilterComponent.CreateMatchingComponent(attributeName,
      LdapMatchingType.GreaterOrEqual, minValuePlaceholder));

    parent.CreateAndAddAsChild(LdapFilterComponent.CreateMatchingComponent(attributeName,
      LdapMatchingType.LessOrEqual, maxValuePlaceholder));
  }
}
