using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions
{
	internal static class TreeViewExtensions
	{
		#region Methods (3)

		/// <summary>
		/// Enumerates this tree view's nodes and thier descendants from top to bottom.
		/// </summary>
		/// <returns>The this tree view's nodes and thier descendants from top to bottom.</returns>
		public static IEnumerable<TreeNode> EnumerateNodes(this TreeView self)
		{
			// A null tree gives an empty sequence instead of throwing.
			if (self == null || self.Nodes.Count < 1)
			{
				yield break;
			}

			// Each root goes through the node overload, so the order is pre-order over the whole
			// tree.
			foreach (TreeNode node in self.Nodes.Cast<TreeNode>().SelectMany(EnumerateNodes))
			{
				yield return node;
			}
		}

		/// <summary>
		/// Enumerates this node and its descendants from top to bottom.
		/// </summary>
		/// <returns>The this node and its descendants from top to bottom (inluding this node.)</returns>
		public static IEnumerable<TreeNode> EnumerateNodes(this TreeNode self)
		{
			// The node comes before its children; a null node throws only when the enumeration
			// starts.
			yield return self;

			foreach (TreeNode child in self.Nodes.Cast<TreeNode>().SelectMany(EnumerateNodes))
			{
				yield return child;
			}
		}
		#endregion Methods
	}
}
