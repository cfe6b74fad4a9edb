/*
 * Builds a tree of labelled nodes in which each leaf wraps one ExchangePropertiesMapping and each
 * branch groups child nodes. Static helpers walk the tree depth-first to reach every leaf mapping,
 * either yielding the mappings lazily or applying Set to a settings element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange
{
	public sealed class BNode
	{
		/// <summary>
		/// Branch constructor: it rejects a null label or a null array and requires at least one
		/// child, so Nodes is null only on leaves.
		/// </summary>
		public BNode(string text, params BNode[] nodes )
		{
			if (text == null)
			{
				throw new ArgumentNullException( "text" );
			}
			if (nodes == null)
			{
				throw new ArgumentNullException( "nodes" );
			}
			if (nodes.Length < 1)
			{
				throw new InvalidOperationException();
			}

			Prop = null;
			Text = text;
			Nodes = nodes;
		}

		/// <summary>
		/// Leaf constructor: the label comes from the mapping's Designation and Nodes stays null,
		/// which is the test the walkers use to recognise a leaf.
		/// </summary>
		public BNode( ExchangePropertiesMapping propInit )
		{
			Prop = propInit;
			Text = Prop.Designation;
			Nodes = null;
		}

		public string Text { get; private set; }
		public BNode[] Nodes { get; private set; }
		public ExchangePropertiesMapping Prop { get; private set; }


		public static IEnumerable<ExchangePropertiesMapping> EnumerateProps(BNode node)
		{

			if (node.Nodes == null)
			{
				yield return node.Prop;
				yield break;
			}

			foreach (var i in node.Nodes.SelectMany( EnumerateProps ))
			{
				yield return i;
			}
		}

		static private void Do(IEnumerable<BNode> nodes, Action<ExchangePropertiesMapping> action)
		{
			if (nodes == null)
			{
				throw new ArgumentNullException( "nodes" );
			}

			if (action == null)
			{
				throw new ArgumentNullException( "action" );
			}

			foreach (BNode childNode in nodes)
			{
				if (childNode.Nodes == null)
				{
					action( childNode.Prop );
				}
				else
				{
					Do(childNode.Nodes, action);
				}
			}
		}

		/// <summary>
		/// Applies Set with the same value to every leaf mapping under node, or to node's own
		/// mapping if node is a leaf.
		/// </summary>
		public static void Set(BNode node, ExchangePropertiesElement dst, bool value)
		{
			Do(
				new[] { node },
				p => p.Set( dst, value )
			);
		}
	}
}
