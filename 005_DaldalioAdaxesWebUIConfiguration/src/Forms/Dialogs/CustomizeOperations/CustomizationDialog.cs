/*
 * Shows the web-interface operations in a checkable tree and edits the selected one in a tabbed
 * right panel. LoadData builds the tree from operationsSettings, refreshing them from the service
 * when it is reachable, and gives the "exchangeTasks" operation eight child nodes for its Exchange
 * sub-tasks. A node's Tag is either a WebInterfaceOperationSettings (top-level operation) or a
 * SubNodeInfo (child), and most methods branch on which one it is. Selecting a node fills
 * selectedOperation and selectedSubnodeParams, which UpdateData, the tab rebuilding and the
 * visibility logic all read. IsDataValid checks every enabled operation and sub-task by building a
 * throwaway parameter pane for it.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Resources = Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeOperations.Resources;
using CommonResources = Daldalio.Adaxes.Web.UI.Configuration.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeOperations
{
    /// <summary>
    /// Customize operations dialog.
    /// </summary>
    internal partial class CustomizationDialog
        : ConfigurationSettingsBaseForm
    {
        /// <summary>
        /// Case-insensitive comparison used when matching operation names while deciding which tabs
        /// to show.
        /// </summary>
        private const StringComparison cmp = StringComparison.OrdinalIgnoreCase;
        /// <summary>
        /// Assigned only by the constructor that takes settings; every load, save, reset and online
        /// check goes through this object.
        /// </summary>
        private readonly WebInterfaceOperationsSettings operationsSettings;

        /// <summary>
        /// Operation of the selected node, or of its parent when an Exchange sub-node is selected;
        /// null when nothing is selected. Set only by ParseSelectedNodeTag.
        /// </summary>
        private WebInterfaceOperationSettings selectedOperation;
        /// <summary>
        /// Non-null only while an Exchange sub-node is selected; several methods use its null state
        /// to tell top-level operations from sub-tasks.
        /// </summary>
        private SubNodeInfo selectedSubnodeParams;
        /// <summary>
        /// Editor currently hosted in parametersEditorTabPage, or null when the selection has none;
        /// replaced and the old one disposed on each RecreateParamsTabPage call.
        /// </summary>
        private IOperationParametersEditor parametersEditor;

        /// <summary>
        /// Creates instance of the <see cref="CustomizationDialog"/> class.
        /// </summary>
        internal CustomizationDialog()
        {
            IsListviewHandleCreatedActive = false;
            InitializeComponent();
            // Every collapse is cancelled, so the tree stays as ExpandAll leaves it in LoadData
            // and the Exchange sub-nodes always stay visible.
            operationsTree.BeforeCollapse +=
                (sender, args) => { args.Cancel = true; };

            // Tab captions come from the hosted controls themselves rather than from the designer
            // resources.
            objectGridsTabPage.Text = objectGridsControl.TabTitle;
            objectViewsTabPage.Text = objectViewsControl.TabTitle;

            LocalizeCommonParts();
        }

        /// <summary>
        /// Creates instance of the <see cref="CustomizationDialog"/> class.
        /// </summary>
        /// <param name="operationsSettingsInit">
        /// Settings to use in the <see cref="CustomizationDialog"/>.
        /// </param>
        internal CustomizationDialog(WebInterfaceOperationsSettings operationsSettingsInit)
            : this()
        {
            // Settings are loaded before being stored, so the dialog starts from the persisted
            // state; LoadData may later refresh them from the service.
            operationsSettingsInit.Load();
            operationsSettings = operationsSettingsInit;
        }

        // method
        private void LocalizeCommonParts()
        {
            resetToDefaultsButton.Text = CommonResources.Strings.ResetToDefaults;
        }

        // method
        private void UpdateControls()
        {
            // Reset is only offered when a default configuration object exists to copy from.
            resetToDefaultsButton.Enabled = (operationsSettings.DefaultConfigurationObject != null);

            // The right panel is editable only for a checked (Enabled) operation; for a sub-node
            // its own flag must also be true. Example: exchangeTasks enabled but its CreateMailbox
            // flag false gives a disabled panel.
            var enableRightPanel = selectedOperation != null
                && selectedOperation.Enabled;

            if (enableRightPanel && selectedSubnodeParams != null && selectedSubnodeParams.NodeCheckGetter != null)
            {
                enableRightPanel = selectedSubnodeParams.NodeCheckGetter();
            }

            rightPanel.Enabled = enableRightPanel;

            // Tab pages are rearranged first so the visibility pass below sees the final page
            // count.
            UpdateGridViewsTabPages();
            UpdateRightPanelControlsVisibility();
        }

        // method
        private void UpdateGridViewsTabPages()
        {
            // Grid and view tabs appear only for a top-level operation whose
            // OverrideDefaultSettings is true; the views tab is withheld from addToGroup and
            // addMembers, and the grids tab needs the GridView type flag. With no selection the
            // method returns early and leaves the pages as they are.
            var isGridOp = false;
            var isViewOp = false;

            if (selectedOperation == null)
            {
                return;
            }

            if (selectedSubnodeParams == null && selectedOperation.OverrideDefaultSettings)
            {
                if (!"addToGroup".Equals(selectedOperation.Name, cmp)
                    && !"addMembers".Equals(selectedOperation.Name, cmp))
                {
                    isViewOp = true;
                }

                isGridOp = selectedOperation.OperationType.Has(WebInterfaceOperationType.GridView);
            }

            // IsBusy is captured here and restored at the end, so any change to it while pages are
            // inserted or filled doesn't outlast this method.
            var oldIsBusy = IsBusy;

            customizeTabControl.SuspendLayout();

            if (isViewOp)
            {
                if (!customizeTabControl.TabPages.Contains(objectViewsTabPage))
                {
                    // Views is inserted at index 0 before grids is, so when both are present grids
                    // comes first, views second and the parameters page, appended later, last.
                    // Data is pushed only when a page is newly inserted; LoadFromOperationSettings
                    // refreshes pages that were already there.
                    customizeTabControl.TabPages.Insert(0, objectViewsTabPage);
                    objectViewsControl.SetData(selectedOperation);
                }
            }
            else
            {
                customizeTabControl.RemoveTab(objectViewsTabPage);
            }

            if (isGridOp)
            {
                if (!customizeTabControl.TabPages.Contains(objectGridsTabPage))
                {
                    customizeTabControl.TabPages.Insert(0, objectGridsTabPage);
                    objectGridsControl.SetData(selectedOperation);
                }
            }
            else
            {
                customizeTabControl.RemoveTab(objectGridsTabPage);
            }

            customizeTabControl.ResumeLayout(false);
            IsBusy = oldIsBusy;
        }

        // method
        private void UpdateRightPanelControlsVisibility()
        {
            // Picks one of three states: no selection shows the warning label, a sub-node without
            // a pane builder shows emptyParamEditorLabel, anything else shows the tab control. The
            // page-count check after them overrides whichever branch ran, so a top-level operation
            // with no override and no parameters editor ends with zero pages, shows
            // emptyTabControlLabel and keeps customizeCheckBox visible so the user can turn the
            // override on.
            var oldIsBusy = IsBusy;

            if (selectedOperation == null)
            {
                selectOperationWarningLabel.Visible = true;
                // Labels and the tab control share the same panel, so the visible one is brought
                // to the front to sit above the others.
                selectOperationWarningLabel.BringToFront();
                emptyParamEditorLabel.Visible = false;
                emptyTabControlLabel.Visible = false;

                customizeTabControl.Visible = false;
                customizeCheckBox.Visible = false;
            }
            else if (IsParamsEditorEmpty())
            {
                emptyParamEditorLabel.Visible = true;
                emptyParamEditorLabel.BringToFront();
                emptyTabControlLabel.Visible = false;
                selectOperationWarningLabel.Visible = false;

                customizeTabControl.Visible = false;
                customizeCheckBox.Visible = false;
            }
            else
            {
                selectOperationWarningLabel.Visible = false;
                selectOperationWarningLabel.SendToBack();
                emptyParamEditorLabel.Visible = false;
                emptyTabControlLabel.Visible = false;

                customizeTabControl.Visible = true;
                // The customize check box belongs to whole operations; sub-tasks have no override
                // flag of their own.
                customizeCheckBox.Visible = (null == selectedSubnodeParams);
            }

            var tabCtrlVisible = (customizeTabControl.TabPages.Count > 0);
            customizeTabControl.Visible = tabCtrlVisible;

            if (!tabCtrlVisible)
            {
                selectOperationWarningLabel.Visible = false;
                emptyParamEditorLabel.Visible = false;

                emptyTabControlLabel.Visible = true;
                emptyTabControlLabel.BringToFront();

                customizeTabControl.Visible = false;

                if (!IsParamsEditorEmpty())
                {
                    customizeCheckBox.Visible = true;
                }
            }

            IsBusy = oldIsBusy;
        }

        // method
        private bool IsParamsEditorEmpty()
        {
            // True only for an Exchange sub-node that has no pane builder, such as DeleteMailbox;
            // top-level operations always report false even when they have no editor.
            if (selectedSubnodeParams == null)
            {
                return false;
            }
            if (selectedSubnodeParams.TabPaneBuilderGetter != null)
            {
                return false;
            }
            return true;
        }

        // method
        private void RecreateParamsTabPage()
        {
            // Builds the parameters page for the current selection. The old editor's input
            // handlers are released and it is disposed before a new one is created; if none is
            // created the page is removed from the tab control, otherwise it is appended after the
            // grid and view pages.
            customizeTabControl.SuspendLayout();

            ReleaseChangeHandlerToInputControls(parametersEditorTabPage);
            var userControl = parametersEditor as UserControl;
            if (userControl != null && !userControl.IsDisposed)
            {
                userControl.Dispose();
            }

            userControl = TryCreatePropertiesEditor(selectedOperation, selectedSubnodeParams);
            if (userControl == null)
            {
                parametersEditorTabPage.Controls.Clear();
                parametersEditor = null;

                customizeTabControl.RemoveTab(parametersEditorTabPage);
            }
            else
            {
                parametersEditorTabPage.SuspendLayout();

                parametersEditorTabPage.Controls.Clear();
                userControl.Dock = DockStyle.Fill;
                parametersEditorTabPage.Controls.Add(userControl);

                // The cast throws InvalidCastException if a pane from TryCreatePropertiesEditor
                // does not implement IOperationParametersEditor.
                parametersEditor = (IOperationParametersEditor)userControl;
                // Edits in the editor feed the apply button state, which is how changes in hosted
                // panes become applyable.
                parametersEditor.Changed += (sender, args) => UpdateApplyButtonState();

                parametersEditorTabPage.Text = parametersEditor.TabTitle;

                customizeTabControl.AppendTab(parametersEditorTabPage);

                // Editors that ask for it become the selected tab; otherwise the previously
                // selected tab stays.
                if (parametersEditor.MustBeActive)
                {
                    customizeTabControl.SelectedTab = parametersEditorTabPage;
                }

                parametersEditorTabPage.ResumeLayout();
            }

            customizeTabControl.ResumeLayout(false);
        }

        // method
        private static BaseOperationTabPane TryCreatePropertiesEditor(
            WebInterfaceOperationSettings operation, SubNodeInfo nodeInfo
        )
        {
            // Name checks come first, so resetPassword, addToGroup and addMembers get their fixed
            // panes whatever nodeInfo is; other top-level operations get null, and sub-nodes get a
            // pane only when they carry a builder. The caller owns the returned pane and must
            // dispose it.
            if (IsResetPasswordOperation(operation))
            {
                return new Controls.ResetPassword.OperationTabPane();
            }

            if (IsMemberOfOperation(operation))
            {
                return new Controls.OperationParams.MemberOf.MemberOfOperationTabPane();
            }

            if (IsMembersOperation(operation))
            {
                return new Controls.OperationParams.Members.MembersOperationTabPane();
            }

            if (nodeInfo == null)
            {
                return null;
            }

            if (nodeInfo.TabPaneBuilderGetter == null)
            {
                return null;
            }

            var innerTabPage = nodeInfo.TabPaneBuilderGetter();
            return innerTabPage;
        }

        // method
        private static bool IsMemberOfOperation(WebInterfaceOperationSettings op)
        {
            // Null operations give false; names match case-insensitively, e.g. "AddToGroup"
            // counts.
            return op != null
                && "addToGroup".Equals(op.Name, StringComparison.OrdinalIgnoreCase);
        }

        // method
        private static bool IsMembersOperation(WebInterfaceOperationSettings op)
        {
            return op != null
                   && "addMembers".Equals(op.Name, StringComparison.OrdinalIgnoreCase);
        }

        // method
        private static bool IsResetPasswordOperation(WebInterfaceOperationSettings op)
        {
            return op != null
                && "resetPassword".Equals(op.Name, StringComparison.OrdinalIgnoreCase);
        }

        // method
        private static bool IsExchangeTasksOperationName(WebInterfaceOperationSettings op)
        {
            // exchangeTasks is the operation whose children hold Exchange sub-task flags; see
            // AddChildrenNodes and TrySaveSubnodesToOperation.
            return op != null
                && "exchangeTasks".Equals(op.Name, StringComparison.OrdinalIgnoreCase);
        }

        // method
        private void ParseSelectedNodeTag()
        {
            // Both fields are reset first, so a null selection or a node whose Tag is neither type
            // leaves nothing selected.
            selectedOperation = null;
            selectedSubnodeParams = null;

            var node = operationsTree.SelectedNode;
            if (node == null)
            {
                return;
            }

            if (node.Tag is WebInterfaceOperationSettings)
            {
                selectedOperation = GetOperationFromNode(node);
                selectedSubnodeParams = null;
            }
            else if (node.Tag is SubNodeInfo)
            {
                // A sub-node edits its parent's operation, so the operation comes from the parent
                // node while the sub-node's info is kept alongside.
                selectedOperation = GetOperationFromNode(node.Parent);
                selectedSubnodeParams = (SubNodeInfo)node.Tag;
            }
        }

        // method
        protected override bool SaveSettings()
        {
            // Writes the whole operations settings object through the configuration manager;
            // ResetToDefault relies on the returned flag to decide whether to continue.
            return WebInterfaceConfigurationManager.Instance.SaveConfigurationSettings(operationsSettings, null);
        }

        // method
        protected override void LoadSettings()
        {
            operationsSettings.Load();
        }

        // method
        protected override void UpdateData(bool fromControls)
        {
            // The true branch writes the controls back into the settings, then refreshes tabs
            // because customizeCheckBox may have just changed OverrideDefaultSettings. The false
            // branch must run in this order: grid and view pages, then the parameters page, then
            // loading, since LoadFromOperationSettings only fills the parameters editor when its
            // page is present.
            if (fromControls)
            {
                SaveToOperationsSettings();
                UpdateGridViewsTabPages();
                UpdateControls();
            }
            else
            {
                IsBusy = true;
                UpdateGridViewsTabPages();
                RecreateParamsTabPage();
                LoadFromOperationSettings();
                IsBusy = false;
                UpdateControls();
            }
        }

        // method
        private void SaveToOperationsSettings()
        {
            // Only root nodes are visited: each root's check state becomes its operation's Enabled
            // flag and, for exchangeTasks, its children's checks are written through their
            // setters. The remaining state belongs to the selected operation only.
            WebInterfaceOperationSettings settings;
            foreach (TreeNode node in operationsTree.Nodes)
            {
                settings = GetOperationFromNode(node);
                if (node != null)
                {
                    settings.Enabled = node.Checked;
                    TrySaveSubnodesToOperation(node);
                }
            }

            if (selectedOperation == null)
            {
                return;
            }

            selectedOperation.OverrideDefaultSettings = customizeCheckBox.Checked;

            // Grid and view controls are read even when their tabs are not currently in the tab
            // control.
            objectGridsControl.GetDataFromControl(selectedOperation);
            objectViewsControl.GetDataFromControl(selectedOperation);

            // The page's presence is what guards parametersEditor here; RecreateParamsTabPage
            // removes the page whenever it sets the editor to null.
            if (customizeTabControl.TabPages.Contains(parametersEditorTabPage))
            {
                parametersEditor.GetDataFromControl(selectedOperation);
            }
        }

        // method
        private static void TrySaveSubnodesToOperation(TreeNode parentNode)
        {
            // Works only for exchangeTasks; each child carrying a SubNodeInfo has its check state
            // pushed through NodeCheckSetter into the matching Exchange flag on the shared
            // parameters object.
            var settings = GetOperationFromNode(parentNode);

            if (settings == null)
            {
                return;
            }

            if (!IsExchangeTasksOperationName(settings))
            {
                return;
            }

            foreach (TreeNode node in parentNode.Nodes)
            {
                if (node.Tag != null && node.Tag is SubNodeInfo)
                {
                    var subnode = (SubNodeInfo)node.Tag;
                    if (subnode.NodeCheckSetter != null)
                    {
                        subnode.NodeCheckSetter(node.Checked);
                    }
                }
            }
        }

        // method
        private void LoadFromOperationSettings()
        {
            // Mirror of SaveToOperationsSettings for the selected operation: override flag, grid
            // and view data, and the parameters editor when its page is shown.
            if (selectedOperation == null)
            {
                return;
            }

            customizeCheckBox.Checked = selectedOperation.OverrideDefaultSettings;

            objectGridsControl.SetData(selectedOperation);
            objectViewsControl.SetData(selectedOperation);

            if (customizeTabControl.TabPages.Contains(parametersEditorTabPage))
            {
                parametersEditor.SetData(selectedOperation);
            }
        }

        // method
        protected override bool IsModified()
        {
            // Modification tracking is delegated wholly to the settings object, so UI-only changes
            // not yet saved into it are not counted.
            return operationsSettings.IsModified();
        }

        // method
        private void RefreshTabControl()
        {
            // Called by each tab page's Resize handler; repaints the tab control and then the
            // selected page.
            customizeTabControl.Refresh();

            if (customizeTabControl.SelectedTab != null)
            {
                customizeTabControl.SelectedTab.Refresh();
            }
        }

        // method
        private void objectGridsTabPage_Resize(object sender, EventArgs e)
        {
            RefreshTabControl();
        }

        // method
        private void parametersEditorTabPage_Resize(object sender, EventArgs e)
        {
            RefreshTabControl();
        }

        // method
        private void objectViewsTabPage_Resize(object sender, EventArgs e)
        {
            RefreshTabControl();
        }

        // method
        private void CustomizationDialog_Load(object sender, EventArgs arg)
        {
            // Tree building and control refresh happen before the service check, so the dialog
            // still opens with cached settings when the service is down and only shows a warning.
            LoadData();
            UpdateControls();

            // The error callback is empty, so failures surface only as a null service.
            var service = WebInterfaceConfigurationManager
                .Instance.GetService(operationsSettings.ConfigurationType, e => { });

            if (service == null)
            {
                MessageBox.Show(
                    CommonResources.Strings.ServiceUnavailableWarning,
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1,
                    MainForm.CurrentCultureMessageBoxOptions);
            }
        }

        // method
        private bool IsOffline()
        {
            // Offline means GetService returned null or any exception was thrown, including one
            // from EnsureAvailable.
            try
            {
                // determine whether web interface is online
                IAdmService service = WebInterfaceConfigurationManager.Instance
                    .GetService(operationsSettings.ConfigurationType, e => { });

                if (service == null)
                {
                    return true;
                }

                service.EnsureAvailable();
                return false;
            }
            catch
            {
                return true;
            }
        }

        // method
        private static bool IsCustomCommandOperation(WebInterfaceOperationSettings op)
        {
            // Throws on null; OperationTreeComparer calls this only after both settings are known
            // to be non-null.
            if (op == null)
            {
                throw new ArgumentNullException("op");
            }

            return op.OperationType.Has(WebInterfaceOperationType.CustomCommand);
        }

        // method
        private void LoadData()
        {
            // The tree is cleared with sorting off so nodes are added in settings order, then the
            // comparer is installed and Sorted set to reorder them. Online, operations are first
            // refreshed from the service; offline, custom commands are left out. IsBusy is cleared
            // before the first root is selected, so the AfterSelect work that selection triggers
            // runs with IsBusy false.
            IsBusy = true;
            var offline = IsOffline();

            operationsTree.SuspendLayout();
            operationsTree.BeginUpdate();
            operationsTree.Sorted = false;
            operationsTree.TreeViewNodeSorter = null;
            operationsTree.Nodes.Clear();

            if (!offline)
            {
                operationsSettings.LoadDataFromService();
            }

            TreeNode node;
            foreach (var settings in operationsSettings.Operations)
            {
                if (offline && IsCustomCommandOperation(settings))
                {
                    // custom commands are hidden in offline mode
                    continue;
                }

                // The node key is the operation name; sub-node keys add a two-digit suffix to it
                // that the comparer sorts on.
                node = operationsTree.Nodes.Add(settings.Name, settings.DisplayName);
                node.Tag = settings;
                // Checked is set in code here, so any AfterCheck raised carries
                // TreeViewAction.Unknown and the propagation in operationsTree_AfterCheck does not
                // run.
                node.Checked = settings.Enabled;

                AddChildrenNodes(node);
            }

            operationsTree.TreeViewNodeSorter = new OperationTreeComparer();
            operationsTree.Sorted = true;

            operationsTree.ExpandAll();

            operationsTree.EndUpdate();
            operationsTree.ResumeLayout();

            IsBusy = false;

            if (operationsTree.Nodes.Count > 0)
            {
                operationsTree.SelectedNode = operationsTree.Nodes[0];
            }
        }

        /// <summary>
        /// Orders root nodes with ordinary operations before custom commands, each group by display
        /// text ignoring case. Two sub-nodes with the same parent are ordered by key, so
        /// "exchangeTasks-01" precedes "exchangeTasks-03" and the eight sub-tasks keep their fixed
        /// order; a sub-node compared with an operation node is replaced by its parent.
        /// </summary>
        private class OperationTreeComparer : IComparer
        {
            private static readonly StringComparer oic = StringComparer.OrdinalIgnoreCase;

            public int Compare(object x, object y)
            {
                var node1 = (TreeNode)x;
                var node2 = (TreeNode)y;
                var settings1 = GetOperationFromNode(node1);
                var settings2 = GetOperationFromNode(node2);

                if (settings1 == null && settings2 == null)
                {
                    if (!ReferenceEquals(node1.Parent, node2.Parent))
                    {
                        return Compare(node1.Parent, node2.Parent);
                    }

                    return oic.Compare(node1.Name, node2.Name);
                }

                if (settings1 == null)
                {
                    return Compare(node1.Parent, node2);
                }

                if (settings2 == null)
                {
                    return Compare(node1, node2.Parent);
                }

                var isCustomCommand1 = IsCustomCommandOperation(settings1);
                var isCustomCommand2 = IsCustomCommandOperation(settings2);

                if (isCustomCommand1 != isCustomCommand2)
                {
                    // Custom commands sort after everything else: a custom command against a
                    // normal operation returns 1.
                    return isCustomCommand1 ? 1 : -1;
                }

                return oic.Compare(node1.Text, node2.Text);
            }
        }

        /// <summary>
        /// Adds sub-nodes only for an exchangeTasks node whose Parameters is non-null. If those
        /// parameters lack a configuration object, a new Exchange parameters element is attached to
        /// the operation's configuration element and wrapped in fresh settings that are loaded; the
        /// cast there throws if the element is not a DirectoryGridViewOperationElement.
        /// </summary>
        private static void AddChildrenNodes(TreeNode parentNode)
        {
            if (parentNode == null)
            {
                return;
            }

            if (parentNode.Tag == null)
            {
                return;
            }

            var operation = GetOperationFromNode(parentNode);

            if (operation.Parameters == null)
            {
                return;
            }

            if (!"exchangeTasks".Equals(operation.Name, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (operation.Parameters.ConfigurationObject == null)
            {
                var operationConfig = (Daldalio.Adaxes.Web.Configuration.DirectoryGridViewOperationElement)operation.ConfigurationObject;
                operationConfig.Parameters = new Daldalio.Adaxes.Web.Configuration.Exchange.ExchangeTaskOperationParametersElement();

                operation.Parameters = new WebInterfaceExchangeTaskOperationParametersSettings(
                    operation.ConfigurationType);
                operation.Parameters.ConfigurationObject = operationConfig.Parameters;

                operation.Parameters.Load();
            }

            // Every sub-node's getter and setter close over this one parameters object, so a check
            // change writes into it directly.
            var operationParameters = (WebInterfaceExchangeTaskOperationParametersSettings)operation.Parameters;

            AddCreateMailbox(parentNode.Nodes, operation, operationParameters);
            AddMoveMailbox(parentNode.Nodes, operation, operationParameters);
            AddDeleteMailbox(parentNode.Nodes, operation, operationParameters);
            AddDeleteEmailAddresses(parentNode.Nodes, operation, operationParameters);
            AddEstablishEmailAddress(parentNode.Nodes, operation, operationParameters);
            AddRemoveExchangeAttributes(parentNode.Nodes, operation, operationParameters);
            AddEstablishEmailAddressOnGroup(parentNode.Nodes, operation, operationParameters);
            AddExchangeProperties(parentNode.Nodes, operation, operationParameters);
        }

        // method
        private static void AddCreateMailbox(
            TreeNodeCollection nodes,
            WebInterfaceOperationSettings operation,
            WebInterfaceExchangeTaskOperationParametersSettings parentParameters)
        {
            // Key suffix "-01" places this node first among its siblings. Its check state starts
            // from the flag, and the SubNodeInfo carries the flag's getter and setter plus a
            // factory for its editor pane.
            var node = nodes.Add(operation.Name + "-01", Resources.Strings.CreateMailboxOpParamsName);
            node.Checked = parentParameters.CreateMailbox;
            node.Tag = new SubNodeInfo(
                operation,
                () => parentParameters.CreateMailbox,
                v => parentParameters.CreateMailbox = v,
                () => new Controls.CreateMailbox.OperationTabPane());
        }

        // method
        private static void AddMoveMailbox(
            TreeNodeCollection nodes,
            WebInterfaceOperationSettings operation,
            WebInterfaceExchangeTaskOperationParametersSettings parentParameters)
        {
            var node = nodes.Add(operation.Name + "-02", Resources.Strings.MoveMailboxOpParamsName);
            node.Checked = parentParameters.MoveMailbox;
            node.Tag = new SubNodeInfo(
                operation,
                () => parentParameters.MoveMailbox,
                v => parentParameters.MoveMailbox = v,
                () => new Controls.MoveMailbox.OperationTabPane());
        }

        // method
        private static void AddDeleteMailbox(
            TreeNodeCollection nodes,
            WebInterfaceOperationSettings operation,
            WebInterfaceExchangeTaskOperationParametersSettings parentParameters)
        {
            // No pane factory is given, so selecting this sub-node makes IsParamsEditorEmpty true
            // and shows emptyParamEditorLabel instead of tabs.
            var node = nodes.Add(operation.Name + "-03", Resources.Strings.DeleteMailboxOpParamsName);
            node.Checked = parentParameters.DeleteMailbox;
            node.Tag = new SubNodeInfo(
                operation,
                () => parentParameters.DeleteMailbox,
                v => parentParameters.DeleteMailbox = v);
        }

        // method
        private static void AddDeleteEmailAddresses(
            TreeNodeCollection nodes,
            WebInterfaceOperationSettings operation,
            WebInterfaceExchangeTaskOperationParametersSettings parentParameters)
        {
            var node = nodes.Add(operation.Name + "-04", Resources.Strings.DeleteEmailAddressesOpParamsName);
            node.Checked = parentParameters.DeleteEmailAddresses;
            node.Tag = new SubNodeInfo(
                operation,
                () => parentParameters.DeleteEmailAddresses,
                v => parentParameters.DeleteEmailAddresses = v);
        }

        // method
        private static void AddEstablishEmailAddress(
            TreeNodeCollection nodes,
            WebInterfaceOperationSettings operation,
            WebInterfaceExchangeTaskOperationParametersSettings parentParameters)
        {
            var node = nodes.Add(operation.Name + "-05", Resources.Strings.EstablishEmailAddressOpParamsName);
            node.Checked = parentParameters.EstablishEmailAddress;
            node.Tag = new SubNodeInfo(
                operation,
                () => parentParameters.EstablishEmailAddress,
                v => parentParameters.EstablishEmailAddress = v);
        }

        // method
        private static void AddRemoveExchangeAttributes(
            TreeNodeCollection nodes,
            WebInterfaceOperationSettings operation,
            WebInterfaceExchangeTaskOperationParametersSettings parentParameters)
        {
            var node = nodes.Add(operation.Name + "-06", Resources.Strings.RemoveExchangeAttributesOpParamsName);
            node.Checked = parentParameters.RemoveExchangeAttributes;
            node.Tag = new SubNodeInfo(
                operation,
                () => parentParameters.RemoveExchangeAttributes,
                v => parentParameters.RemoveExchangeAttributes = v);
        }

        // method
        private static void AddEstablishEmailAddressOnGroup(
            TreeNodeCollection nodes,
            WebInterfaceOperationSettings operation,
            WebInterfaceExchangeTaskOperationParametersSettings parentParameters)
        {
            var node = nodes.Add(operation.Name + "-07", Resources.Strings.EstablishEmailAddressOnGroupOpParamsName);
            node.Checked = parentParameters.EstablishEmailAddressOnGroup;
            node.Tag = new SubNodeInfo(
                operation,
                () => parentParameters.EstablishEmailAddressOnGroup,
                v => parentParameters.EstablishEmailAddressOnGroup = v);
        }

        // method
        private static void AddExchangeProperties(
            TreeNodeCollection nodes,
            WebInterfaceOperationSettings operation,
            WebInterfaceExchangeTaskOperationParametersSettings parentParameters)
        {
            var node = nodes.Add(operation.Name + "-08", Resources.Strings.EditExchangePropertiesOpParamsName);
            node.Checked = parentParameters.EditExchangeProperties;
            // The unqualified OperationTabPane resolves through the ExchangeProperties namespace
            // imported at the top.
            node.Tag = new SubNodeInfo(
                operation,
                () => parentParameters.EditExchangeProperties,
                v => parentParameters.EditExchangeProperties = v,
                () => new OperationTabPane());
        }

        // method
        private static WebInterfaceOperationSettings GetOperationFromNode(TreeNode node)
        {
            // Returns null both for a null node and for sub-nodes, whose Tag is a SubNodeInfo;
            // callers use that null to detect sub-nodes.
            if (node == null)
            {
                return null;
            }

            var settings = node.Tag as WebInterfaceOperationSettings;
            return settings;
        }

        // eventhandler
        private void operationsTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The selection is parsed before SetControlsData and UpdateControls, which read the
            // selected fields; focus goes back to the tree so keyboard navigation continues.
            ParseSelectedNodeTag();
            SetControlsData();

            UpdateControls();

            if (!operationsTree.Focused)
            {
                operationsTree.Focus();
            }
        }

        // eventhandler
        private void resetToDefaultsButton_Click(object sender, EventArgs e)
        {
            var ans = MessageBox.Show(
                CommonResources.Strings.ResetSettingsConfirmation,
                Text,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1,
                MainForm.CurrentCultureMessageBoxOptions);

            // Only Yes resets; No and Cancel leave everything unchanged, and the log entry is
            // written only when the reset fully succeeds.
            if (ans == DialogResult.Yes)
            {
                if (ResetToDefault())
                {
                    ConfiguratorLogger.Log(MessageType.Information, Resources.Strings.ConfigurationSettingsResetMessage);
                }
            }
        }

        // method
        private bool ResetToDefault()
        {
            // load default setings
            var currentConfigObject = operationsSettings.ConfigurationObject;
            // The settings are pointed at the default configuration object only long enough to
            // load default values, then back at the live object so SaveSettings writes those
            // defaults into the current configuration.
            operationsSettings.ConfigurationObject = operationsSettings.DefaultConfigurationObject;
            operationsSettings.Load();
            operationsSettings.ConfigurationObject = currentConfigObject;

            // save to the config file
            if (!SaveSettings())
            {
                return false;
            }

            // load default configuration
            if (!WebInterfaceConfigurationManager.Instance.LoadDefaultConfiguration(operationsSettings.ConfigurationType))
            {
                return false;
            }

            // Rebuilding the tree shows the defaults that were just reloaded.
            LoadData();
            return true;
        }

        // eventhandler
        private void operationsTree_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
        }

        // method
        protected override bool IsDataValid()
        {
            // Walks the tree nodes; a sub-node is checked only when its parent operation is
            // enabled and its own flag is true, a top-level operation only when enabled. Each gets
            // a throwaway pane, disposed by using, that is filled and validated. The first invalid
            // one is made the visible selection and its error shown, and false is returned.
            var nodes = operationsTree.EnumerateNodes();
            WebInterfaceOperationSettings settings;
            BaseOperationTabPane tabPage;
            BaseOperationTabPane tmpTabPage;
            SubNodeInfo nodeInfo;
            foreach (var node in nodes)
            {
                settings = GetOperationFromNode(node);
                if (settings == null)
                {
                    // parameters node
                    settings = GetOperationFromNode(node.Parent);
                    if (!settings.Enabled)
                    {
                        continue;
                    }

                    nodeInfo = (SubNodeInfo)node.Tag;
                    if (nodeInfo.NodeCheckGetter == null || !nodeInfo.NodeCheckGetter())
                    {
                        continue;
                    }

                    using (tabPage = TryCreatePropertiesEditor(settings, nodeInfo))
                    {
                        if (tabPage == null)
                        {
                            continue;
                        }

                        tabPage.SetData(settings);
                        if (tabPage.IsValid())
                        {
                            continue;
                        }

                        // Setting SelectedNode raises AfterSelect, which rebuilds
                        // parametersEditorTabPage for this node, so the page searched next holds
                        // the live pane that can display the error.
                        operationsTree.SelectedNode = node;
                        node.EnsureVisible();

                        customizeTabControl.SelectedTab = parametersEditorTabPage;

                        tmpTabPage = parametersEditorTabPage.FirstOrDefault<BaseOperationTabPane>();
                        if (tmpTabPage == null)
                        {
                            continue;
                        }

                        tmpTabPage.ShowError();
                        return false;
                    }
                }

                // operation node
                if (!settings.Enabled)
                {
                    continue;
                }

                using (tabPage = TryCreatePropertiesEditor(settings, null))
                {
                    if (tabPage == null)
                    {
                        continue;
                    }

                    tabPage.SetData(settings);
                    if (tabPage.IsValid())
                    {
                        continue;
                    }

                    operationsTree.SelectedNode = node;
                    node.EnsureVisible();

                    customizeTabControl.SelectedTab = parametersEditorTabPage;

                    tmpTabPage = parametersEditorTabPage.FirstOrDefault<BaseOperationTabPane>();
                    if (tmpTabPage == null)
                    {
                        continue;
                    }

                    tmpTabPage.ShowError();
                    return false;
                }
            }

            return true;
        }

        // eventhandler
        private void operationsTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Propagation happens only for keyboard or mouse changes: a user check or uncheck is
            // copied to every child, and a user check on a child also checks its parent. Those
            // changes are made in code, so their own AfterCheck carries TreeViewAction.Unknown and
            // does not cascade. Example: checking CreateMailbox under an unchecked exchangeTasks
            // checks the parent but not its other seven children.
            var node = e.Node;
            if (node == null)
            {
                return;
            }

            if (e.Action.In(TreeViewAction.ByKeyboard, TreeViewAction.ByMouse))
            {
                foreach (TreeNode n in node.Nodes)
                {
                    // Children already in the target state are skipped, so no needless AfterCheck
                    // is raised for them.
                    if (n.Checked != node.Checked)
                    {
                        n.Checked = node.Checked;
                    }
                }
            }

            // Unchecking a child never changes its parent.
            if (!node.Checked)
            {
                return;
            }

            if (!e.Action.In(TreeViewAction.ByKeyboard, TreeViewAction.ByMouse))
            {
                return;
            }

            var parent = node.Parent;
            if (parent == null)
            {
                return;
            }

            if (parent.Checked)
            {
                return;
            }

            parent.Checked = true;
        }
    }
}
