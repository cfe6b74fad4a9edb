/*
 * Describes one LDAP filter pattern and expands it into every child ordering it can take, so
 * filters can be matched whatever order their AND/OR children appear in. BuildAllPermutations
 * first turns the pattern tree into a ComponentInfo tree: each AND/OR node holds all orderings of
 * its children, and NOT nodes fold into a negation flag on their single child.
 * GetAllPatternPermutations then walks these orderings like an odometer. It keeps one ordering
 * index per composite node and passes a carry flag (CanGetNextPermutation) between siblings, and
 * each call to BuildPermutation emits one freshly built tree. Weight and PatternCapacityInNodes
 * are fixed at construction and read by callers.
 */
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection;

internal class PatternInfo
{
    private readonly TreeNode<LdapFilterComponent> patternRoot;
    private readonly bool isContainsValueReference;
    /// <summary>
    /// When true, GetAllPatternPermutations yields patternRoot itself rather than new trees, so
    /// callers then receive the shared original instance.
    /// </summary>
    private readonly bool doesNotSupportPermutations;
    private readonly int weight;

    private readonly TombstoneAllowability tombstoneAllowability;

    public PatternInfo(TreeNode<LdapFilterComponent> patternRoot, bool isContainsValueReference = false,
        bool doesNotSupportPermutations = false, TombstoneAllowability tombstoneAllowability = TombstoneAllowability.Everywhere,
        int additionalWeight = 0)
    {
        this.patternRoot = patternRoot;
        this.isContainsValueReference = isContainsValueReference;
        this.doesNotSupportPermutations = doesNotSupportPermutations;

        // Weight is the Count() over patternRoot plus the extra bonus. Two patterns built on the
        // same tree therefore differ only by additionalWeight, which lets a caller rank one above
        // the other.
        weight = patternRoot.Count() + additionalWeight;
        this.tombstoneAllowability = tombstoneAllowability;
    }

    public TombstoneAllowability TombstoneAllowability
    {
        get { return tombstoneAllowability; }
    }

    public bool IsContainsValueReference
    {
        get { return isContainsValueReference; }
    }

    public int Weight
    {
        get { return weight; }
    }

    public int PatternCapacityInNodes
    {
        // Number of direct children of the root, with a childless root (a single match) counted as
        // one node.
        get { return patternRoot.Children.Count == 0 ? 1 : patternRoot.Children.Count; }
    }

    public IEnumerable<TreeNode<LdapFilterComponent>> GetAllPatternPermutations()
    {
        if (doesNotSupportPermutations)
        {
            yield return patternRoot;
            yield break;
        }

        // BuildAllPermutations is run on each enumeration, so every enumeration starts with fresh
        // counters and carry flags.
        var allPermutations = BuildAllPermutations(patternRoot);

        // A root with no child orderings is a match (possibly negated), which has exactly one
        // form.
        if (allPermutations.ChildPermutations == null)
        {
            yield return allPermutations.CreateNode(null);
            yield break;
        }

        // Each pass builds one tree from the root's current ordering. For example, if the root is
        // an OR of two plain matches with two orderings, each BuildPermutation call returns true,
        // so two trees are yielded.
        while (allPermutations.HaveUnprocessedPermutations)
        {
            var newRoot = allPermutations.CreateNode(null);
            var index = allPermutations.NumberOfProcessedPermutations;
            var childPermutation =  allPermutations.ChildPermutations[index];

            var successfullyProcessed = BuildPermutation(newRoot, childPermutation);

            // The root's ordering index advances only when the carry has passed through all of its
            // children. Until then the same ordering is reused while nested orderings change.
            if (successfullyProcessed)
            {
                allPermutations.NumberOfProcessedPermutations++;
            }

            // The tree is yielded even when the root index did not advance, because the nested
            // state inside it did change and this is a distinct permutation.
            yield return newRoot;
        }
    }

    /// <summary>
    /// This method creates new tree nodes for the permutation, so the original tree nodes are not modified.
    /// </summary>
    private bool BuildPermutation(TreeNode<LdapFilterComponent> parentNode, ComponentInfo[] childPermutation)
    {
        // If no sibling holds the carry, it starts at the first child, which is how every new pass
        // begins.
        if (childPermutation.All(p => !p.CanGetNextPermutation))
        {
            childPermutation[0].CanGetNextPermutation = true;
        }

        for (var childIndex = 0; childIndex < childPermutation.Length; childIndex++)
        {
            var currentComponentInfo = childPermutation[childIndex];

            if (currentComponentInfo.ChildPermutations == null)
            {
                currentComponentInfo.CreateNode(parentNode);

                // A leaf without the carry is simply copied into the new tree. A leaf with the
                // carry has only one form, so it hands the carry on at once.
                if (!currentComponentInfo.CanGetNextPermutation)
                {
                    continue;
                }

                currentComponentInfo.CanGetNextPermutation = false;

                var nextChildIndex = childIndex + 1;
                if (nextChildIndex == childPermutation.Length)
                {
                    // Returning true tells the caller that this whole child list has wrapped
                    // around, so the caller may advance its own ordering.
                    return true; // All child components successfully processed, so we need to go upper and continue processing.
                }

                childPermutation[nextChildIndex].CanGetNextPermutation = true;
                continue;
            }

            var newNode = currentComponentInfo.CreateNode(parentNode);

            // A negated composite is created as a NOT wrapper. Its reordered children must be
            // attached under the wrapped node, not under the NOT itself.
            var nodeForPermutation = newNode.Data.ComponentType == LdapFilterComponentType.Not ? newNode.Children[0] : newNode;
            var permutation = currentComponentInfo.ChildPermutations[currentComponentInfo.NumberOfProcessedPermutations];

            var successfullyProcessed = BuildPermutation(nodeForPermutation, permutation);

            // The ordering index of this composite moves only when it holds the carry and its own
            // subtree has just wrapped. Otherwise its nested state was advanced and the current
            // ordering stays.
            if (!currentComponentInfo.CanGetNextPermutation || !successfullyProcessed)
            {
                continue;
            }

            currentComponentInfo.NumberOfProcessedPermutations++;
            currentComponentInfo.CanGetNextPermutation = false;

            if (currentComponentInfo.HaveUnprocessedPermutations)
            {
                // The carry goes back to the first sibling, so the next pass starts advancing from
                // the front again with this composite on its new ordering.
                childPermutation[0].CanGetNextPermutation = true; // Restart using first child element.
                continue;
            }

            // If current child component have no other permutations, we need to reset 'NumberOfProcessedPermutations'
            // field of all component child.
            ResetProcessedPermutationsValue(currentComponentInfo);

            var nextChild = childIndex + 1;
            if (nextChild == childPermutation.Length)
            {
                return true; // All child components successfully processed, so we need to go upper and continue processing.
            }

            childPermutation[nextChild].CanGetNextPermutation = true;
        }

        // False means the carry stopped somewhere inside this list, so the parent keeps its
        // current ordering on the next pass.
        return false;
    }

    /// <summary>
    /// Recursively sets every ordering index under componentInfo back to zero. This lets an
    /// exhausted composite restart from its first ordering when a higher level advances.
    /// </summary>
    private static void ResetProcessedPermutationsValue(ComponentInfo componentInfo)
    {
        componentInfo.NumberOfProcessedPermutations = 0;

        if (componentInfo.ChildPermutations == null)
        {
            return;
        }

        foreach (var permutationsCollection in componentInfo.ChildPermutations)
        {
            foreach (var permutation in permutationsCollection)
            {
                ResetProcessedPermutationsValue(permutation);
            }
        }
    }

    /// <summary>
    /// A match becomes a leaf. A NOT passes negation to its only child, dropping the NOT node. Any
    /// other node gets one entry per child ordering, and each entry is an array of the children's
    /// own ComponentInfo trees.
    /// </summary>
    private static ComponentInfo BuildAllPermutations(TreeNode<LdapFilterComponent> treeNode, bool componentNegated = false)
    {
        if (treeNode.Data.ComponentType == LdapFilterComponentType.Match)
        {
            return new ComponentInfo(treeNode.Data, componentNegated);
        }

        if (treeNode.Data.ComponentType == LdapFilterComponentType.Not)
        {
            return BuildAllPermutations(treeNode.Children[0], true);
        }

        var childPermutations = new ComponentInfo[treeNode.Children.Count];

        for (var childIndex = 0; childIndex < treeNode.Children.Count; childIndex++)
        {
            var childNode = treeNode.Children[childIndex];
            childPermutations[childIndex] = BuildAllPermutations(childNode);
        }

        var childComponentsPermutations = PermutationsGenerator.GeneratePermutations(childPermutations).ToArray();

        return new ComponentInfo(treeNode.Data, childComponentsPermutations, componentNegated);
    }

    /// <summary>
    /// Per-node state for permutation building: the filter component, the negation flag, the child
    /// orderings and the mutable odometer state (ordering index and carry flag).
    /// </summary>
    private class ComponentInfo
    {
        private readonly bool componentNegated;
        private readonly LdapFilterComponent filterComponent;
        private readonly ComponentInfo[][] childPermutations;
        /// <summary>
        /// Carry flag. While it is set, this component is the one allowed to advance to its next
        /// form on the current pass.
        /// </summary>
        private bool canGetNextPermutation;
        private int numberOfProcessedPermutations;

        public ComponentInfo(LdapFilterComponent filterComponent, bool componentNegated = false)
        {
            this.filterComponent = filterComponent;
            this.componentNegated = componentNegated;
        }

        public ComponentInfo(LdapFilterComponent filterComponent, ComponentInfo[][] childPermutations, bool componentNegated = false)
        {
            this.filterComponent = filterComponent;
            this.childPermutations = childPermutations;
            this.componentNegated = componentNegated;
        }

        public ComponentInfo[][] ChildPermutations
        {
            get { return childPermutations; }
        }

        public int NumberOfProcessedPermutations
        {
            get { return numberOfProcessedPermutations; }
            set { numberOfProcessedPermutations = value; }
        }

        public bool CanGetNextPermutation
        {
            get { return canGetNextPermutation; }
            set { canGetNextPermutation = value; }
        }

        public bool HaveUnprocessedPermutations
        {
            get
            {
                // Leaves have no orderings and so never report unprocessed ones.
                return childPermutations != null && childPermutations.Length != numberOfProcessedPermutations;
            }
        }

        /// <summary>
        /// Builds a new node holding the same filter component, adding a NOT wrapper when negated.
        /// A null parent makes it a root. The NOT wrapper is returned, not the inner node, and
        /// BuildPermutation relies on that when it looks for the node to attach children to.
        /// </summary>
        public TreeNode<LdapFilterComponent> CreateNode(TreeNode<LdapFilterComponent> parentNode)
        {
            if (parentNode == null)
            {
                if (componentNegated)
                {
                    var notNode = TreeNode<LdapFilterComponent>.CreateRootNode(LdapFilterComponent.CreateNotComponent());
                    notNode.CreateAndAddAsChild(filterComponent);
                    return notNode;
                }

                return TreeNode<LdapFilterComponent>.CreateRootNode(filterComponent);
            }
            
            if (componentNegated)
            {
                var notNode = parentNode.CreateAndAddAsChild(LdapFilterComponent.CreateNotComponent());
                notNode.CreateAndAddAsChild(filterComponent);
                return notNode;
            }

            return parentNode.CreateAndAddAsChild(filterComponent);
        }
    }
}
