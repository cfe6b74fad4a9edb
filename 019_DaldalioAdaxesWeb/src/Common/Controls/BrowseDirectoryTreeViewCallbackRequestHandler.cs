namespace Daldalio.Adaxes.Web.Common.Controls
{
    /// <summary>
    /// Handles callback requests of the directory browsing tree view.
    /// </summary>
    public class BrowseDirectoryTreeViewCallbackRequestHandler : TreeViewCallbackRequestHandler
    {
        /// <summary>
        /// The handler key.
        /// </summary>
        public const string Key = "BrowseDirectoryTreeViewHandler";

        /// <summary>
        /// Creates the data source for the tree view.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The data source.</returns>
        protected override TreeViewDataSource CreateDataSource(IHttpContext context)
        {
            // A new data source is built for each callback request from that request's context.
            return new BrowseDirectoryTreeViewDataSource(context);
        }
    }
}
