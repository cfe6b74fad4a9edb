using Daldalio.Adaxes.Web.UI.Configuration.Controls;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeOperations
{
    internal partial class CustomizationDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private ButtonsOkCancelApplyControl buttonsOkCancelApplyControl;
        private System.Windows.Forms.Label lineLabel;
        private System.Windows.Forms.Button resetToDefaultsButton;
        private System.Windows.Forms.Panel rightPanel;
        private System.Windows.Forms.TabControl customizeTabControl;
        private System.Windows.Forms.TabPage objectGridsTabPage;
        private System.Windows.Forms.TabPage objectViewsTabPage;
        private System.Windows.Forms.TabPage parametersEditorTabPage;
        private System.Windows.Forms.Panel leftpanel;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel topPanel;
        private System.Windows.Forms.Panel bottomPanel;
        private SingleClickTreeView operationsTree;
        private System.Windows.Forms.Panel rightTopPanel;
        private System.Windows.Forms.Panel leftTopPanel;
        private System.Windows.Forms.Label operationsLabel;
        private System.Windows.Forms.Label uncheckToHideLabel;
        private System.Windows.Forms.CheckBox customizeCheckBox;
        private ObjectGridsControl objectGridsControl;
        private ObjectViewsControl objectViewsControl;
        private System.Windows.Forms.Label selectOperationWarningLabel;
        private System.Windows.Forms.Label emptyParamEditorLabel;
        private System.Windows.Forms.Label emptyTabControlLabel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomizationDialog));
            this.buttonsOkCancelApplyControl = new ButtonsOkCancelApplyControl();
            this.lineLabel = new System.Windows.Forms.Label();
            this.resetToDefaultsButton = new System.Windows.Forms.Button();
            this.rightPanel = new System.Windows.Forms.Panel();
            this.customizeTabControl = new System.Windows.Forms.TabControl();
            this.objectGridsTabPage = new System.Windows.Forms.TabPage();
            this.objectGridsControl = new ObjectGridsControl();
            this.objectViewsTabPage = new System.Windows.Forms.TabPage();
            this.objectViewsControl = new ObjectViewsControl();
            this.parametersEditorTabPage = new System.Windows.Forms.TabPage();
            this.rightTopPanel = new System.Windows.Forms.Panel();
            this.customizeCheckBox = new System.Windows.Forms.CheckBox();
            this.selectOperationWarningLabel = new System.Windows.Forms.Label();
            this.emptyParamEditorLabel = new System.Windows.Forms.Label();
            this.emptyTabControlLabel = new System.Windows.Forms.Label();
            this.leftpanel = new System.Windows.Forms.Panel();
            this.operationsTree = new SingleClickTreeView();
            this.leftTopPanel = new System.Windows.Forms.Panel();
            this.operationsLabel = new System.Windows.Forms.Label();
            this.uncheckToHideLabel = new System.Windows.Forms.Label();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.topPanel = new System.Windows.Forms.Panel();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.rightPanel.SuspendLayout();
            this.customizeTabControl.SuspendLayout();
            this.objectGridsTabPage.SuspendLayout();
            this.objectViewsTabPage.SuspendLayout();
            this.rightTopPanel.SuspendLayout();
            this.leftpanel.SuspendLayout();
            this.leftTopPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonsOkCancelApplyControl
            // 
            resources.ApplyResources(this.buttonsOkCancelApplyControl, "buttonsOkCancelApplyControl");
            this.buttonsOkCancelApplyControl.Name = "buttonsOkCancelApplyControl";
            // 
            // lineLabel
            // 
            resources.ApplyResources(this.lineLabel, "lineLabel");
            this.lineLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lineLabel.Name = "lineLabel";
            this.lineLabel.UseMnemonic = false;
            // 
            // resetToDefaultsButton
            // 
            resources.ApplyResources(this.resetToDefaultsButton, "resetToDefaultsButton");
            this.resetToDefaultsButton.Name = "resetToDefaultsButton";
            this.resetToDefaultsButton.UseVisualStyleBackColor = true;
            this.resetToDefaultsButton.Click += new System.EventHandler(this.resetToDefaultsButton_Click);
            // 
            // rightPanel
            // 
            resources.ApplyResources(this.rightPanel, "rightPanel");
            this.rightPanel.Controls.Add(this.customizeTabControl);
            this.rightPanel.Controls.Add(this.rightTopPanel);
            this.rightPanel.Controls.Add(this.selectOperationWarningLabel);
            this.rightPanel.Controls.Add(this.emptyParamEditorLabel);
            this.rightPanel.Controls.Add(this.emptyTabControlLabel);
            this.rightPanel.Name = "rightPanel";
            // 
            // customizeTabControl
            // 
            resources.ApplyResources(this.customizeTabControl, "customizeTabControl");
            this.customizeTabControl.AccessibleRole = System.Windows.Forms.AccessibleRole.PageTabList;
            this.customizeTabControl.CausesValidation = false;
            this.customizeTabControl.Controls.Add(this.objectGridsTabPage);
            this.customizeTabControl.Controls.Add(this.objectViewsTabPage);
            this.customizeTabControl.Controls.Add(this.parametersEditorTabPage);
            this.customizeTabControl.Name = "customizeTabControl";
            this.customizeTabControl.SelectedIndex = 0;
            // 
            // objectGridsTabPage
            // 
            resources.ApplyResources(this.objectGridsTabPage, "objectGridsTabPage");
            this.objectGridsTabPage.AccessibleRole = System.Windows.Forms.AccessibleRole.PageTab;
            this.objectGridsTabPage.Controls.Add(this.objectGridsControl);
            this.objectGridsTabPage.Name = "objectGridsTabPage";
            this.objectGridsTabPage.UseVisualStyleBackColor = true;
            this.objectGridsTabPage.Resize += new System.EventHandler(this.objectGridsTabPage_Resize);
            // 
            // objectGridsControl
            // 
            resources.ApplyResources(this.objectGridsControl, "objectGridsControl");
            this.objectGridsControl.Name = "objectGridsControl";
            // 
            // objectViewsTabPage
            // 
            resources.ApplyResources(this.objectViewsTabPage, "objectViewsTabPage");
            this.objectViewsTabPage.Controls.Add(this.objectViewsControl);
            this.objectViewsTabPage.Name = "objectViewsTabPage";
            this.objectViewsTabPage.UseVisualStyleBackColor = true;
            this.objectViewsTabPage.Resize += new System.EventHandler(this.objectViewsTabPage_Resize);
            // 
            // objectViewsControl
            // 
            resources.ApplyResources(this.objectViewsControl, "objectViewsControl");
            this.objectViewsControl.MustBeActive = false;
            this.objectViewsControl.Name = "objectViewsControl";
            // 
            // parametersEditorTabPage
            // 
            resources.ApplyResources(this.parametersEditorTabPage, "parametersEditorTabPage");
            this.parametersEditorTabPage.Name = "parametersEditorTabPage";
            this.parametersEditorTabPage.UseVisualStyleBackColor = true;
            this.parametersEditorTabPage.Resize += new System.EventHandler(this.parametersEditorTabPage_Resize);
            // 
            // rightTopPanel
            // 
            resources.ApplyResources(this.rightTopPanel, "rightTopPanel");
            this.rightTopPanel.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.rightTopPanel.CausesValidation = false;
            this.rightTopPanel.Controls.Add(this.customizeCheckBox);
            this.rightTopPanel.Name = "rightTopPanel";
            // 
            // customizeCheckBox
            // 
            resources.ApplyResources(this.customizeCheckBox, "customizeCheckBox");
            this.customizeCheckBox.Name = "customizeCheckBox";
            this.customizeCheckBox.UseVisualStyleBackColor = true;
            // 
            // selectOperationWarningLabel
            // 
            resources.ApplyResources(this.selectOperationWarningLabel, "selectOperationWarningLabel");
            this.selectOperationWarningLabel.Name = "selectOperationWarningLabel";
            // 
            // emptyParamEditorLabel
            // 
            resources.ApplyResources(this.emptyParamEditorLabel, "emptyParamEditorLabel");
            this.emptyParamEditorLabel.Name = "emptyParamEditorLabel";
            // 
            // emptyTabControlLabel
            // 
            resources.ApplyResources(this.emptyTabControlLabel, "emptyTabControlLabel");
            this.emptyTabControlLabel.Name = "emptyTabControlLabel";
            // 
            // leftpanel
            // 
            resources.ApplyResources(this.leftpanel, "leftpanel");
            this.leftpanel.Controls.Add(this.operationsTree);
            this.leftpanel.Controls.Add(this.leftTopPanel);
            this.leftpanel.Name = "leftpanel";
            // 
            // operationsTree
            // 
            resources.ApplyResources(this.operationsTree, "operationsTree");
            this.operationsTree.CheckBoxes = true;
            this.operationsTree.FullRowSelect = true;
            this.operationsTree.HideSelection = false;
            this.operationsTree.ItemHeight = 18;
            this.operationsTree.Name = "operationsTree";
            this.operationsTree.ShowLines = false;
            this.operationsTree.ShowRootLines = false;
            this.operationsTree.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.operationsTree_BeforeCheck);
            this.operationsTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.operationsTree_AfterCheck);
            this.operationsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.operationsTree_AfterSelect);
            // 
            // leftTopPanel
            // 
            resources.ApplyResources(this.leftTopPanel, "leftTopPanel");
            this.leftTopPanel.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.leftTopPanel.CausesValidation = false;
            this.leftTopPanel.Controls.Add(this.operationsLabel);
            this.leftTopPanel.Controls.Add(this.uncheckToHideLabel);
            this.leftTopPanel.Name = "leftTopPanel";
            // 
            // operationsLabel
            // 
            resources.ApplyResources(this.operationsLabel, "operationsLabel");
            this.operationsLabel.Name = "operationsLabel";
            // 
            // uncheckToHideLabel
            // 
            resources.ApplyResources(this.uncheckToHideLabel, "uncheckToHideLabel");
            this.uncheckToHideLabel.Name = "uncheckToHideLabel";
            // 
            // splitter1
            // 
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.CausesValidation = false;
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            // 
            // topPanel
            // 
            resources.ApplyResources(this.topPanel, "topPanel");
            this.topPanel.Name = "topPanel";
            // 
            // bottomPanel
            // 
            resources.ApplyResources(this.bottomPanel, "bottomPanel");
            this.bottomPanel.Name = "bottomPanel";
            // 
            // CustomizationDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rightPanel);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.leftpanel);
            this.Controls.Add(this.bottomPanel);
            this.Controls.Add(this.resetToDefaultsButton);
            this.Controls.Add(this.lineLabel);
            this.Controls.Add(this.buttonsOkCancelApplyControl);
            this.Controls.Add(this.topPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomizationDialog";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.CustomizationDialog_Load);
            this.rightPanel.ResumeLayout(false);
            this.customizeTabControl.ResumeLayout(false);
            this.objectGridsTabPage.ResumeLayout(false);
            this.objectViewsTabPage.ResumeLayout(false);
            this.rightTopPanel.ResumeLayout(false);
            this.leftpanel.ResumeLayout(false);
            this.leftTopPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
