/*
 * Holds the state behind one sub-node: its parent operation, delegates that read and write the
 * node's checked state, and an optional factory for its settings pane. Writes go through
 * SetNodeCheck, which ignores them unless the parent operation exists and is enabled. Reads call
 * the getter directly, with no such check.
 */
using Daldalio.Adaxes.Web.UI.Configuration.Controls.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using System;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeOperations
{
    internal class SubNodeInfo
    {
        public SubNodeInfo(WebInterfaceOperationSettings parentOperation
            , Func<bool> nodeCheckGetter, Action<bool> nodeCheckSetter)
        {
            this.ParentOperation = parentOperation;
            this.NodeCheckGetter = nodeCheckGetter;
            this.NodeCheckSetter = nodeCheckSetter;
        }
        /// <summary>
        /// Adds a pane factory; the first constructor leaves it null, so GetTabPane then returns
        /// null.
        /// </summary>
        public SubNodeInfo(WebInterfaceOperationSettings parentOperation,
            Func<bool> nodeCheckGetter, Action<bool> nodeCheckSetter,
            Func<BaseOperationTabPane> tabPaneBuilderGetter)
            : this(parentOperation, nodeCheckGetter, nodeCheckSetter)
        {
            this.TabPaneBuilderGetter = tabPaneBuilderGetter;
        }
        public WebInterfaceOperationSettings ParentOperation { get; set; }
        public Func<bool> NodeCheckGetter { get; set; }
        public Action<bool> NodeCheckSetter { get; set; }
        public Func<BaseOperationTabPane> TabPaneBuilderGetter { get; set; }

        public BaseOperationTabPane GetTabPane()
        {
            if (TabPaneBuilderGetter == null)
                return null;
            // The delegate runs on every call; nothing is cached here.
            var result = TabPaneBuilderGetter();
            return result;
        }
        public bool CanChangeNodeCheck()
        {
            // A missing or disabled parent operation locks the node's checked state.
            return ParentOperation != null && ParentOperation.Enabled;
        }
        public void SetNodeCheck(bool value)
        {
            if (!CanChangeNodeCheck())
                return;
            NodeCheckSetter(value);            
        }
        /// <summary>
        /// Reads straight through the getter, without the parent-operation check that SetNodeCheck
        /// applies.
        /// </summary>
        public bool GetNodeCheck()
        {
            var nodeCheck = NodeCheckGetter();
            return nodeCheck;
        }
    }
}
