/*
 * Builds a generic tree in which each node keeps a replaceable data value, a parent link fixed at
 * construction and a list of the child nodes it creates. A tree starts from CreateRootNode, which
 * leaves the parent null, and grows through CreateAndAddAsChild or AddChildren, which both set the
 * new node's parent to the node they are called on. FindRootNode climbs the parent links, FindNode
 * searches depth-first, and Count sums the subtree recursively.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Utils
{
    public class TreeNode<T>
    {
        private T _data;
        /// <summary>
        /// Null marks a root; being readonly, a node can never be moved under another parent.
        /// </summary>
        private readonly TreeNode<T> _parent;
        private readonly List<TreeNode<T>> _children;

        private TreeNode(T data)
        {
            _data = data;
            _children = new List<TreeNode<T>>();
        }

        public TreeNode(T data, TreeNode<T> parent)
        {
            _data = data;
            _parent = parent;
            _children = new List<TreeNode<T>>();
        }

        public T Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        public TreeNode<T> Parent
        {
            get
            {
                return _parent;
            }
        }

        /// <summary>
        /// A new read-only wrapper over the live list on each call, so callers see later additions
        /// but cannot add or remove children through it.
        /// </summary>
        public ReadOnlyCollection<TreeNode<T>> Children
        {
            get
            {
                return new ReadOnlyCollection<TreeNode<T>>(_children);
            }
        }

        public bool IsRoot
        {
            get
            {
                return (_parent == null);
            }
        }

        public static TreeNode<T> CreateRootNode(T data)
        {
            return new TreeNode<T>(data);
        }

        public TreeNode<T> CreateAndAddAsChild(T childData)
        {
            var child = new TreeNode<T>(childData, this);
            _children.Add(child);

            return child;
        }

        public void AddChildren(params T[] childDataItems)
        {
            ExceptionHelper.ThrowIfNull(childDataItems, "childDataItems");

            foreach (T childData in childDataItems)
            {
                var child = new TreeNode<T>(childData, this);
                _children.Add(child);
            }
        }

        public TreeNode<T> FindRootNode()
        {
            if (_parent == null)
            {
                return this;
            }

            return _parent.FindRootNode();
        }

        /// <summary>
        /// Tests this node before its children, and children in the order they were added,
        /// returning the first match; null when nothing in the subtree matches.
        /// </summary>
        public TreeNode<T> FindNode(Predicate<T> predicate)
        {
            ExceptionHelper.ThrowIfNull(predicate, "predicate");

            if (predicate(_data))
            {
                return this;
            }

            for (int i = 0; i < Children.Count; i++)
            {
                TreeNode<T> child = Children[i];
                TreeNode<T> result = child.FindNode(predicate);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        public int Count()
        {
            return Count(this);
        }

        private static int Count(TreeNode<T> node)
        {
            // Starts at 1 for the node itself; e.g. a root with two children, one of which has a
            // child, gives 1 + 1 + (1 + 1) = 4.
            int count = 1;

            for (int i = 0; i < node._children.Count; i++)
            {
                TreeNode<T> child = node._children[i];
                count += Count(child);
            }
            return count;
        }
    }
}
