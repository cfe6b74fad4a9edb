using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    /// <summary>
    /// Represents a node of the tree of categories and properties.
    /// </summary>
    public sealed class BNode
    {
        /// <summary>
        /// Initializes an instance of the <see cref="BNode"/> class.
        /// </summary>
        /// <param name="text">A caption of the node.</param>
        /// <param name="nodes">A sequence of subnodes of the current node.</param>
        public BNode(string text, params BNode[] nodes)
        {
            // A branch node must have at least one child; an empty array is rejected so that a
            // null Nodes always marks a leaf.
            if (text == null)
                throw new ArgumentNullException("text");
            if (nodes == null)
                throw new ArgumentNullException("nodes");
            if (nodes.Length < 1)
                throw new InvalidOperationException();

            this.Prop = null;
            this.Text = text;
            this.Nodes = nodes;
        }


        /// <summary>
        /// Initializes an instance of the <see cref="BNode"/> class.
        /// </summary>
        /// <param name="propInit">An <see cref="ExchangePropertiesMapping"/>-object.</param>
        public BNode(ExchangePropertiesMapping propInit)
        {
            // A leaf takes its caption from the mapping, and its null Nodes is what EnumerateProps
            // and Do use to tell leaves from branches.
            this.Prop = propInit;
            this.Text = this.Prop.Designation;
            this.Nodes = null;
        }


        /// <summary>
        /// Gets a caption of the current node.
        /// </summary>
        public string Text
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets a sequence of subnodes of the current node.
        /// </summary>
        public BNode[] Nodes
        {
            get;
            private set;
        }


        /// <summary>
        /// If the current node is a leaf of the tree, returns an <see cref="ExchangePropertiesMapping"/>-object.
        /// Otherwise returns null.
        /// </summary>
        public ExchangePropertiesMapping Prop
        {
            get;
            private set;
        }


        /// <summary>
        /// Enumerates properties contained within the current node.
        /// </summary>
        /// <param name="node">A node from which to start enumerating properties.</param>
        /// <returns>Found properties.</returns>
        public static IEnumerable< ExchangePropertiesMapping> EnumerateProps(BNode node)
        {
            // The walk is depth first and yields leaf properties in the order the children are
            // listed.
            if (node.Nodes == null)
                yield return node.Prop;
            else
                foreach (ExchangePropertiesMapping prop in node.Nodes.SelectMany(EnumerateProps))
                    yield return prop;
        }


        /// <summary>
        /// Performs an action on each property of the nodes.
        /// </summary>
        /// <param name="nodes">A sequence of nodes.</param>
        /// <param name="action">An action that must be performed with each property.</param>
        private static void Do(IEnumerable<BNode> nodes, Action<ExchangePropertiesMapping> action)
        {
            if (nodes == null)
                throw new ArgumentNullException("nodes");
            if (action == null)
                throw new ArgumentNullException("action");

            // The recursion depth equals the depth of the tree; leaves pass their mapping to the
            // action and branches recurse.
            foreach (BNode node in nodes)
                if (node.Nodes == null)
                    action(node.Prop);
                else
                    Do(node.Nodes, action);
        }


        /// <summary>
        /// Sets the value of the "Enabled" attribute to properties contained within the indicated node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="dst">An <see cref="ExchangePropertiesElement"/>-object.</param>
        /// <param name="value">A value that must be set to all found properties.</param>
        public static void Set(BNode node, ExchangePropertiesElement dst, bool value)
        {
            // The single node is wrapped in an array so the shared walk can apply the value to
            // every leaf beneath it.
            Do(new BNode[] { node }, p => p.Set(dst, value));
        }
    }
}
