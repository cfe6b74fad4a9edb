/*
 * Abstract base for tree-view callback handlers with two operations, GetRootNodes and
 * LoadChildNodes. Each executor holds the owning handler so it can call the subclass's
 * CreateDataSource. A new data source is built for every request and restored from the
 * DataSourceState string the client sends. It then returns either the root nodes or the children
 * of the node named by ParentNode. No data source survives between requests; all tree state
 * travels in that argument.
 */
#region

using System.Collections.Generic;

#endregion

namespace Daldalio.Adaxes.Web.Common.Controls
{
    using Thread = System.Threading.Thread;

    public abstract class TreeViewCallbackRequestHandler : CallbackRequestHandler
    {
        protected const string GetRootNodesOperationName = "GetRootNodes";
        protected const string LoadChildNodesOperationName = "LoadChildNodes";
        protected const string ParentNodeArgumentName = "ParentNode";
        protected const string DataSourceState = "DataSourceState";

        /// <summary>
        /// Subclasses supply the concrete data source; it is called once for each callback request.
        /// </summary>
        protected abstract TreeViewDataSource CreateDataSource(IHttpContext context);

        /// <summary>
        /// A new executor pair is built for each call, each holding this handler.
        /// </summary>
        protected override ICollection<CallbackRequestOperationExecutor> CreateExecutors()
        {
            return new CallbackRequestOperationExecutor[]
            {
                new GetRootNodesExecutor(this),
                new LoadChildNodesExecutor(this)
            };
        }

        private class GetRootNodesExecutor : CallbackRequestOperationExecutor
        {
            private TreeViewCallbackRequestHandler handler;

            public GetRootNodesExecutor(TreeViewCallbackRequestHandler handler)
            {
                this.handler = handler;
            }

            public override string OperationName
            {
                get { return GetRootNodesOperationName; }
            }

            public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
            {
                if (arguments == null)
                    throw new System.ArgumentNullException("arguments");

                if (context == null)
                    throw new System.ArgumentNullException("context");

                Thread.Sleep(1);

                TreeViewDataSource dataSource = handler.CreateDataSource(context);

                string state = GetArgument<string>(arguments, DataSourceState, true);
                // State must be restored before fetching, because the fetch works from whatever
                // the restored data source holds.
                dataSource.RestoreState(state);

                // Root nodes are fetched with a null argument.
                return dataSource.FetchRootNodes(null);
            }
        }

        private class LoadChildNodesExecutor : CallbackRequestOperationExecutor
        {
            private TreeViewCallbackRequestHandler handler;

            public LoadChildNodesExecutor(TreeViewCallbackRequestHandler handler)
            {
                this.handler = handler;
            }

            public override string OperationName
            {
                get { return LoadChildNodesOperationName; }
            }

            public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
            {
                if (arguments == null)
                    throw new System.ArgumentNullException("arguments");

                if (context == null)
                    throw new System.ArgumentNullException("context");

                TreeViewDataSource dataSource = handler.CreateDataSource(context);

                // The ParentNode argument is the parent's extra-info string, passed unchanged to
                // FetchChildNodes.
                string parentNodeExtraInfo = GetArgument<string>(arguments, ParentNodeArgumentName, true);

                string state = GetArgument<string>(arguments, DataSourceState, true);
                // Restored after the parent argument is read but before the fetch, matching the
                // order in GetRootNodes.
                dataSource.RestoreState(state);

                return dataSource.FetchChildNodes(parentNodeExtraInfo);
            }
        }
    }
}
