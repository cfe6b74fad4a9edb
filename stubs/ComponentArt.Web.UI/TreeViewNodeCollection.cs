// A stand-in for ComponentArt.Web.UI.TreeViewNodeCollection (ComponentArt's Web.UI suite, which no
// registry serves), written for this project: the ordered child nodes of a TreeView or a node.
using System.Collections.ObjectModel;

namespace ComponentArt.Web.UI
{
    public class TreeViewNodeCollection : Collection<TreeViewNode>
    {
    }
}
