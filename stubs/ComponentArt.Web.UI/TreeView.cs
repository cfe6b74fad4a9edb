// A stand-in for ComponentArt.Web.UI.TreeView (ComponentArt's Web.UI suite, which no registry serves),
// written for this project. It renders its nodes as nested lists: each node an icon and a link (its
// NavigateUrl, or none) carrying the node's value in data-value; collapsed nodes have their children
// hidden; the selected node gets SelectedNodeCssClass. Animation and keyboard settings are kept but not
// drawn.
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
    public class TreeView : WebControl
    {
        private readonly TreeViewNodeCollection nodes = new TreeViewNodeCollection();

        public TreeView() : base(HtmlTextWriterTag.Div)
        {
        }

        public TreeViewNodeCollection Nodes
        {
            get { return nodes; }
        }

        public TreeViewNode SelectedNode { get; set; }

        /// <summary>
        /// The name of the client-side variable that holds this tree.
        /// </summary>
        public string ClientObjectId
        {
            // This stub writes no client script, so no client-side object by this name exists,
            // unlike ComponentArt's TreeView, which creates one.
            get { return ClientID; }
        }

        public bool AutoAssignNodeIDs { get; set; }
        public bool ExpandNodeOnSelect { get; set; }
        public bool CollapseNodeOnSelect { get; set; }
        public SlideType ExpandSlide { get; set; }
        public int ExpandDuration { get; set; }
        public SlideType CollapseSlide { get; set; }
        public int CollapseDuration { get; set; }
        public bool KeyboardEnabled { get; set; }
        public bool ShowLines { get; set; }
        public bool AutoScroll { get; set; }
        public string NodeCssClass { get; set; }
        public string SelectedNodeCssClass { get; set; }
        /// <summary>
        /// HoverNodeCssClass and ShowLines are kept but not drawn here, whereas ComponentArt
        /// applies the hover class and draws tree lines.
        /// </summary>
        public string HoverNodeCssClass { get; set; }
        public string CollapseImageUrl { get; set; }
        public string ParentNodeImageUrl { get; set; }
        public string LeafNodeImageUrl { get; set; }
        public string ImagesBaseUrl { get; set; }
        public int DefaultImageHeight { get; set; }
        public int DefaultImageWidth { get; set; }
        public string LineImagesFolderUrl { get; set; }
        public int LineImageWidth { get; set; }
        public int LineImageHeight { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderNodes(writer, nodes, true);
        }

        private void RenderNodes(HtmlTextWriter writer, TreeViewNodeCollection list, bool visible)
        {
            if (list.Count == 0)
            {
                return;
            }
            if (!visible)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (TreeViewNode node in list)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                string cssClass = node == SelectedNode ? SelectedNodeCssClass : NodeCssClass;
                if (!string.IsNullOrEmpty(cssClass))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, cssClass);
                }
                writer.AddAttribute(HtmlTextWriterAttribute.Href, string.IsNullOrEmpty(node.NavigateUrl) ? "javascript:{}" : ResolveUrl(node.NavigateUrl));
                if (!string.IsNullOrEmpty(node.ToolTip))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Title, node.ToolTip);
                }
                if (node.Value != null)
                {
                    writer.AddAttribute("data-value", node.Value);
                }
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                string image = node.ImageUrl ?? (node.Nodes.Count > 0 ? ParentNodeImageUrl : LeafNodeImageUrl);
                if (!string.IsNullOrEmpty(image))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveUrl(CombineImageUrl(image)));
                    writer.AddAttribute(HtmlTextWriterAttribute.Alt, "");
                    if (DefaultImageWidth > 0)
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Width, DefaultImageWidth.ToString());
                    }
                    if (DefaultImageHeight > 0)
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Height, DefaultImageHeight.ToString());
                    }
                    writer.RenderBeginTag(HtmlTextWriterTag.Img);
                    writer.RenderEndTag();
                }
                writer.WriteEncodedText(node.Text ?? string.Empty);
                writer.RenderEndTag();
                RenderNodes(writer, node.Nodes, node.Expanded);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        private string CombineImageUrl(string image)
        {
            if (string.IsNullOrEmpty(ImagesBaseUrl) || image.StartsWith("~") || image.StartsWith("/") || image.Contains(":"))
            {
                return image;
            }
            return VirtualPathUtility.AppendTrailingSlash(ImagesBaseUrl) + image;
        }
    }
}
