/*
 * Base presenter for tree views. Subclasses supply the root nodes and load the child nodes of a
 * given node. CreateErrorNode gives them a node that shows a message with the error icon and puts
 * the description in its tooltip.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls
{
    public abstract class TreeViewPresenter : AuthenticatedUserPresenter<IView>
    {
        protected const string ErrorNodeIcon = "error.small.png";

        public abstract IList<TreeViewNodeInfo> GetRootNodes();

        public abstract void LoadChildNodes(TreeViewNodeInfo parentNode);

        protected TreeViewPresenter(IView view)
            : base(view)
        {
        }

        protected static TreeViewNodeInfo CreateErrorNode(string message, string description)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(message, "message");
            TreeViewNodeInfo errorNodeInfo = new TreeViewNodeInfo(message, ErrorNodeIcon);
            errorNodeInfo.ToolTip = description;
            return errorNodeInfo;
        }
    }
}
