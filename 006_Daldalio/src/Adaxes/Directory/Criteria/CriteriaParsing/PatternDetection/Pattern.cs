/*
 * Matches a pattern tree of LdapFilterComponent against a parsed filter tree of
 * LdapFilterComponentInfo and, on success, asks the subclass for the Criteria. Direct mode
 * requires the whole filter structure to equal one permutation of the pattern. And/Or mode instead
 * picks PatternCapacityInNodes unprocessed children of the filter node in order and flags them
 * IsProcessed, so that later detection passes skip them. Pattern values that are parameter
 * placeholders capture the filter value under a name in a DetectPatternContext. All other values
 * compare case-insensitively after unescaping. Each permutation gets a new context, so parameters
 * bound during a failed attempt never carry into the next.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
    /// <summary>
    /// Describes Ldap filter pattern that references to the set of <see cref="Criteria"/>.
    /// </summary>
    internal abstract class Pattern
    {
        public const string AttributeParamName = "AttributeName";
        public const string ValueParamName = "Value";
        public const string MinValueParamName = "MinValue";
        public const string MaxValueParamName = "MaxValue";

        #region Ctor

        protected Pattern(PatternInfo patternInfo)
        {
            PatternInfoInner = patternInfo;
        }

        #endregion

        #region Public members

        public PatternInfo PatternInfo
        {
            get
            {
                return PatternInfoInner;
            }
        }

        /// <summary>
        /// Detects pattern directly. Used when you need to detect pattern for the whole criteria. So the pattern filter tree should be equal to the tree given in <paramref name="filterNode"/>.
        /// </summary>
        public Criteria DetectPatternDirectly(TreeNode<LdapFilterComponentInfo> filterNode, CriteriaParsingContext context)
        {
            if (!CheckTombstoneAllowability(context))
                return null;

            // Patterns that contain value references are skipped whenever the parsing context
            // forbids them.
            if (!context.ValueReferencesAllowed && PatternInfo.IsContainsValueReference)
                return null;

            foreach (TreeNode<LdapFilterComponent> patternNode in PatternInfoInner.GetAllPatternPermutations())
            {
                // A new context per permutation discards parameters captured by an earlier failed
                // permutation.
                DetectPatternContext detectPatternContext = new DetectPatternContext(context);

                bool patternDetected = CompareNodesDirectly(patternNode, filterNode, detectPatternContext);
                if (patternDetected)
                {
                    // The subclass may still decline a structural match by returning null, in
                    // which case the next permutation is tried.
                    Criteria criteria = TryCreateCriteria(detectPatternContext);
                    if (criteria != null)
                        return criteria;
                }
            }

            return null;
        }

        /// <summary>
        /// Detects pattern as part of And or Or. Used when you need to detect pattern for nodes with the common parent that are joined as And or Or. So only the <see cref="PatternInfo.PatternCapacityInNodes"/> nodes of the given tree should be equal to the pattern nodes and all other nodes stay untouched.
        /// </summary>
        public Criteria DetectPatternAsPartOfAndOrComponent(TreeNode<LdapFilterComponentInfo> filterNode,
            CriteriaParsingContext context)
        {
            if (!CheckTombstoneAllowability(context))
                return null;

            if (!context.ValueReferencesAllowed && PatternInfo.IsContainsValueReference)
                return null;

            foreach (TreeNode<LdapFilterComponent> patternNode in PatternInfoInner.GetAllPatternPermutations())
            {
                DetectPatternContext detectPatternContext = new DetectPatternContext(context);
                
                bool patternDetected = CompareNodesAsPartOfAndOrComponent(
                    patternNode, 
                    filterNode, 
                    detectPatternContext,
                    out TreeNode<LdapFilterComponentInfo>[] matchedNodes);

                if (patternDetected)
                {
                    Criteria criteria = TryCreateCriteria(detectPatternContext);
                    if (criteria != null)
                    {
                        // Children are flagged only once the Criteria exists, so a declined match
                        // leaves the filter untouched for other patterns.
                        foreach (TreeNode<LdapFilterComponentInfo> matchedNode in matchedNodes)
                            matchedNode.Data.IsProcessed = true;

                        return criteria;
                    }
                }
            }

            return null;
        }
        #endregion

        #region Protected methods

        protected abstract Criteria TryCreateCriteria(DetectPatternContext context);

        /// <summary>
        /// Component types must agree. A Match node is settled by CompareMatchNodes, and any other
        /// node needs the same child count, with its children compared pairwise by index. For
        /// example, pattern (&amp;(a)(b)) fails against (&amp;(a)(b)(c)) on count, and against
        /// (&amp;(b)(a)) on order; other permutations cover the reordered form.
        /// </summary>
        protected virtual bool CompareNodesDirectly(
            TreeNode<LdapFilterComponent> patternNode,
            TreeNode<LdapFilterComponentInfo> filterNode,
            DetectPatternContext context)
        {
            if (patternNode.Data.ComponentType != filterNode.Data.ComponentType)
                return false;

            if (patternNode.Data.ComponentType == LdapFilterComponentType.Match)
                return CompareMatchNodes(patternNode, filterNode, context);

            if (patternNode.Children.Count != filterNode.Children.Count)
                return false;

            for (int index = 0; index < patternNode.Children.Count; index++)
            {
                TreeNode<LdapFilterComponent> patternChild = patternNode.Children[index];
                TreeNode<LdapFilterComponentInfo> filterChild = filterNode.Children[index];

                if (!CompareNodesDirectly(patternChild, filterChild, context))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Walks the filter children in order, skipping those already processed, and tests each
        /// against the next unmatched pattern child. A non-matching filter child is passed over
        /// without consuming a pattern child. With pattern children [A,B] and filter children
        /// [X,A,Y,B], indexes 1 and 3 are matched; a filter [B,A] matches only after the second
        /// child, so it falls short for this permutation.
        /// </summary>
        protected virtual bool CompareNodesAsPartOfAndOrComponent(
            TreeNode<LdapFilterComponent> patternNode,
            TreeNode<LdapFilterComponentInfo> filterNode,
            DetectPatternContext context,
            out TreeNode<LdapFilterComponentInfo>[] matchedNodes)
        {
            LdapFilterComponentInfo filterComponent = filterNode.Data;
            LdapFilterComponent patternComponent = patternNode.Data;

            if (filterComponent.ComponentType != patternComponent.ComponentType)
            {
                matchedNodes = null;
                return false;
            }

            int nextPatternChildIndex = 0;
            List<int> matchedFilterChildIndexes = new List<int>();
            for (int filterNodeIndex = 0; filterNodeIndex < filterNode.Children.Count; filterNodeIndex++)
            {
                TreeNode<LdapFilterComponentInfo> filterChildNode = filterNode.Children[filterNodeIndex];
                if (filterChildNode.Data.IsProcessed)
                    continue;

                TreeNode<LdapFilterComponent> patternChildNode = patternNode.Children[nextPatternChildIndex];
                // The child gets its own context so that a failed comparison leaves no half-bound
                // parameters behind. Its parameters are merged only on a match, and a failed merge
                // counts the child as unmatched.
                DetectPatternContext childContext = new DetectPatternContext(context.ParsingContext);
                bool isMatch = CompareNodesDirectly(patternChildNode, filterChildNode, childContext);
                if (isMatch && context.TryAddParametersFrom(childContext))
                {
                    matchedFilterChildIndexes.Add(filterNodeIndex);
                    nextPatternChildIndex++;
                    if (matchedFilterChildIndexes.Count == PatternInfoInner.PatternCapacityInNodes)
                        break;
                }
            }

            // Fewer matches than the capacity means failure, with the out array left null.
            if (matchedFilterChildIndexes.Count != PatternInfoInner.PatternCapacityInNodes)
            {
                matchedNodes = null;
                return false;
            }

            matchedNodes = new TreeNode<LdapFilterComponentInfo>[matchedFilterChildIndexes.Count];
            for (int index = 0; index < matchedFilterChildIndexes.Count; index++)
            {
                int matchedNodeIndex = matchedFilterChildIndexes[index];
                matchedNodes[index] = filterNode.Children[matchedNodeIndex];
            }

            return true;
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Extensible matches also need the identical matching rule, compared case-sensitively. The
        /// attribute name goes through Compare, so it may be a placeholder as well. Values must
        /// agree in count and pairwise in order.
        /// </summary>
        private static bool CompareMatchNodes(
            TreeNode<LdapFilterComponent> patternNode,
            TreeNode<LdapFilterComponentInfo> filterNode,
            DetectPatternContext context)
        {
            if (patternNode.Data.MatchingType != filterNode.Data.MatchingType)
                return false;
            if (patternNode.Data.MatchingType == LdapMatchingType.ExtensibleMatch &&
                !StringComparer.Ordinal.Equals(patternNode.Data.MatchingRule, filterNode.Data.MatchingRule))
            {
                return false;
            }

            if (!Compare(patternNode.Data.AttributeName, filterNode.Data.AttributeName, context))
                return false;

            var patternValues = patternNode.Data.Values;
            var filterValues = filterNode.Data.Values;

            if (patternValues.Length != filterValues.Length)
                return false;

            for (int i = 0; i < patternValues.Length; i++)
            {
                if (!Compare(patternValues[i], filterValues[i], context))
                    return false;
            }

            return true;
        }

        private static bool Compare(string patternVal, string filterVal, DetectPatternContext context)
        {
            // A placeholder binds the filter value under its parameter name, and the comparison
            // fails if TryAddParameter rejects it.
            if (DetectPatternContext.IsParameterPlaceholder(patternVal, out var parameterName))
            {
                if (!context.TryAddParameter(parameterName, filterVal))
                    return false;
            }
            else
            {
                // Only the pattern side is unescaped before the comparison; the filter value is
                // used as given, so pattern Person matches filter person.
                patternVal = DetectPatternContext.UnescapeString(patternVal);

                if (!StringComparer.OrdinalIgnoreCase.Equals(patternVal, filterVal))
                    return false;
            }
            return true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Everywhere always passes. NotForTombstone fails only when the context is for a
        /// tombstone, and every other value passes.
        /// </summary>
        private bool CheckTombstoneAllowability(CriteriaParsingContext context)
        {
            var patternTombstoneAllowability = PatternInfoInner.TombstoneAllowability;

            // No restrictions for pattern
            if (patternTombstoneAllowability == TombstoneAllowability.Everywhere)
                return true;

            if (context.ForTombstone && patternTombstoneAllowability == TombstoneAllowability.NotForTombstone)
                return false;

            return true;
        }

        #endregion

        protected readonly PatternInfo PatternInfoInner;
    }
}
