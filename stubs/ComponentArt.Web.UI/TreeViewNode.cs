// A stand-in for ComponentArt.Web.UI.TreeViewNode (ComponentArt's Web.UI suite, which no registry serves),
// written for this project: one node of a TreeView with its text, value, icon, tool tip and child nodes.
namespace ComponentArt.Web.UI
{
    public class TreeViewNode
    {
        private readonly TreeViewNodeCollection nodes = new TreeViewNodeCollection();

        public string Text { get; set; }

        public string Value { get; set; }

        public string ImageUrl { get; set; }

        public string ToolTip { get; set; }

        public string NavigateUrl { get; set; }

        public bool Expanded { get; set; }

        public TreeViewNodeCollection Nodes
        {
            get { return nodes; }
        }
    }
}
