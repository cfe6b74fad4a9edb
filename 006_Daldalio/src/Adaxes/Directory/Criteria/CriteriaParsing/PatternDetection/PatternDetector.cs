/*
 * Tries a list of patterns in list order against one filter node and returns the first non-null
 * Criteria, or null. The optional preCheck can reject the node before any pattern runs. The list
 * is used as given, so its order, which ObjectTypeDetector sets by weight, decides priority.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
    /// <summary>
    /// Detects the set of <see cref="Criteria"/> by Ldap filter patterns.
    /// </summary>
    internal class PatternDetector
    {
        private readonly List<Pattern> patterns;
        private readonly Func<TreeNode<LdapFilterComponentInfo>, CriteriaParsingContext, bool> preCheck;

        public PatternDetector(List<Pattern> patterns, Func<TreeNode<LdapFilterComponentInfo>, CriteriaParsingContext, bool> preCheck)
        {
            this.patterns = patterns;
            this.preCheck = preCheck;
        }

        public Criteria DetectDirectly(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
        {
            // With no preCheck, every pattern is always tried.
            if (preCheck != null && !preCheck(treeNode, context))
                return null;

            foreach (Pattern pattern in patterns)
            {
                Criteria criteria = pattern.DetectPatternDirectly(treeNode, context);
                if (criteria != null)
                    return criteria;
            }
            return null;
        }

        /// <summary>
        /// A matching pattern flags its filter children IsProcessed, so a later call on the same
        /// node sees only the remaining children.
        /// </summary>
        public Criteria DetectAsPartOfAndOrComponent(TreeNode<LdapFilterComponentInfo> treeNode, CriteriaParsingContext context)
        {
            if (preCheck != null && !preCheck(treeNode, context))
                return null;

            foreach (Pattern pattern in patterns)
            {
                Criteria criteria = pattern.DetectPatternAsPartOfAndOrComponent(treeNode, context);
                if (criteria != null)
                    return criteria;
            }
            return null;
        }
    }
}
