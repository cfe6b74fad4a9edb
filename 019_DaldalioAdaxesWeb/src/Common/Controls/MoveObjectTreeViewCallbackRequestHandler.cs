/*
 * Tree-view callback handler under the key "MoveObjectTreeViewHandler". A new
 * MoveObjectTreeViewDataSource is built for each request to serve root and child node loads.
 */
#region


using Daldalio.Adaxes.Web.ManageDirectory.Controls;

#endregion

namespace Daldalio.Adaxes.Web.Common.Controls
{
    public class MoveObjectTreeViewCallbackRequestHandler : TreeViewCallbackRequestHandler
    {
        public const string Key = "MoveObjectTreeViewHandler";

        protected override TreeViewDataSource CreateDataSource(IHttpContext context)
        {
            return new MoveObjectTreeViewDataSource(context);
        }
    }
}
