using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Strings = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
    /// <summary>
    /// WIA Active Directory pane configuration dialog.
    /// </summary>
    internal partial class ConfigureActiveDirectoryPaneDialog
    {
        private IContainer components = null;

        private ImageList upDownImageList;
        private Label titleLabel;
        private RadioButton showDomainRadioButton;
        private RadioButton showObjectsRadioButton;
        private TreeViewEx objectsTreeView;
        private ContextMenuStrip objectsTreeContextMenuStrip;
        private TreeViewStripMenuItem objectsTreeAddGroupStripMenuItem;
        private TreeViewStripMenuItem objectsTreeAddStripMenuItem;
        private TreeViewStripMenuItem objectsTreeEditStripMenuItem;
        private TreeViewStripMenuItem objectsTreeRemoveStripMenuItem;
        private ToolStripSeparator objectsTreeSeparatorMenuItem1;
        private TreeViewStripMenuItem actionsTreeCopyStripMenuItem;
        private TreeViewStripMenuItem actionsTreePasteStripMenuItem;
        private ToolStripSeparator actionsTreeSeparatorMenuItem2;
        private TreeViewStripMenuItem objectsTreeMoveUpStripMenuItem;
        private TreeViewStripMenuItem objectsTreeMoveDownStripMenuItem;
        private Button addGroupButton;
        private Button addButton;
        private Button editButton;
        private Button removeButton;
        private Button upButton;
        private Button downButton;
        private IconLabel informationIconLabel;
        private Label informationLabel;
        private Label separatorLabel;
        private Button okButton;
        private Button cancelButton;
        private Button applyButton;

        /// <summary>
        /// Initializes components of the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureActiveDirectoryPaneDialog));

            this.upDownImageList = new ImageList();
            this.titleLabel = new Label();
            this.showDomainRadioButton = new RadioButton();
            this.showObjectsRadioButton = new RadioButton();
            this.objectsTreeView = new TreeViewEx();
            this.objectsTreeContextMenuStrip = new ContextMenuStrip();
            this.objectsTreeAddGroupStripMenuItem = new TreeViewStripMenuItem();
            this.objectsTreeAddStripMenuItem = new TreeViewStripMenuItem();
            this.objectsTreeEditStripMenuItem = new TreeViewStripMenuItem();
            this.objectsTreeRemoveStripMenuItem = new TreeViewStripMenuItem();
            this.objectsTreeSeparatorMenuItem1 = new ToolStripSeparator();
            this.actionsTreeCopyStripMenuItem = new TreeViewStripMenuItem();
            this.actionsTreePasteStripMenuItem = new TreeViewStripMenuItem();
            this.actionsTreeSeparatorMenuItem2 = new ToolStripSeparator();
            this.objectsTreeMoveUpStripMenuItem = new TreeViewStripMenuItem();
            this.objectsTreeMoveDownStripMenuItem = new TreeViewStripMenuItem();
            this.addGroupButton = new Button();
            this.addButton = new Button();
            this.editButton = new Button();
            this.removeButton = new Button();
            this.upButton = new Button();
            this.downButton = new Button();
            this.informationIconLabel = new IconLabel();
            this.informationLabel = new Label();
            this.separatorLabel = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.applyButton = new Button();
            this.SuspendLayout();
            //
            // upDownImageList.Images
            //
            this.upDownImageList.Images.Add(ResourceRetriever.GetImageResource("MoveUp.bmp"));
            this.upDownImageList.Images.Add(ResourceRetriever.GetImageResource("MoveDown.bmp"));
            this.upDownImageList.TransparentColor = System.Drawing.Color.Black;
            //
            // titleLabel
            //
            this.titleLabel.AutoSize = true;
            this.titleLabel.Location = new System.Drawing.Point(12, 11);
            this.titleLabel.Name = "objectDNLabel";
            this.titleLabel.Size = new System.Drawing.Size(35, 13);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = resources.GetString("titleLabel.Text");
            //
            // showDomainRadioButton
            //
            this.showDomainRadioButton.AutoSize = true;
            this.showDomainRadioButton.Location = new System.Drawing.Point(22, 29);
            this.showDomainRadioButton.Name = "showDomainRadioButton";
            this.showDomainRadioButton.Size = new System.Drawing.Size(85, 17);
            this.showDomainRadioButton.TabIndex = 1;
            this.showDomainRadioButton.TabStop = true;
            this.showDomainRadioButton.Text = resources.GetString("showDomainRadioButton.Text");
            this.showDomainRadioButton.UseVisualStyleBackColor = true;
            this.showDomainRadioButton.Click += new System.EventHandler(this.updateControlsEvent);
            //
            // showObjectsRadioButton
            //
            this.showObjectsRadioButton.AutoSize = true;
            this.showObjectsRadioButton.Location = new System.Drawing.Point(22, 49);
            this.showObjectsRadioButton.Name = "showObjectsRadioButton";
            this.showObjectsRadioButton.Size = new System.Drawing.Size(85, 17);
            this.showObjectsRadioButton.TabIndex = 2;
            this.showObjectsRadioButton.TabStop = true;
            this.showObjectsRadioButton.Text = resources.GetString("showObjectsRadioButton.Text");
            this.showObjectsRadioButton.UseVisualStyleBackColor = true;
            this.showObjectsRadioButton.Click += new System.EventHandler(this.updateControlsEvent);
            //
            // objectsTreeView
            //
            this.objectsTreeView.ContextMenuStrip = objectsTreeContextMenuStrip;
            this.objectsTreeView.HideSelection = false;
            this.objectsTreeView.LabelEdit = true;
            this.objectsTreeView.Location = new System.Drawing.Point(39, 69);
            this.objectsTreeView.Name = "objectsTreeView";
            this.objectsTreeView.Size = (System.Drawing.Size)resources.GetObject("objectsTreeView.Size");
            this.objectsTreeView.ShowRootLines = false;
            this.objectsTreeView.TabIndex = 3;
            this.objectsTreeView.AfterLabelEdit += new NodeLabelEditEventHandler(this.objectsTreeView_AfterLabelEdit);
            this.objectsTreeView.AfterSelect += new TreeViewEventHandler(this.objectsTreeView_AfterSelect);
            this.objectsTreeView.BeforeCollapse += new TreeViewCancelEventHandler(this.objectsTreeView_BeforeCollapse);
            this.objectsTreeView.BeforeLabelEdit += new NodeLabelEditEventHandler(this.objectsTreeView_BeforeLabelEdit);
            this.objectsTreeView.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.objectsTreeView_NodeMouseDoubleClick);
            //
            // objectsTreeContextMenuStrip
            //
            this.objectsTreeContextMenuStrip.Items.AddRange(new ToolStripItem[] {
																						this.objectsTreeAddGroupStripMenuItem,
																						this.objectsTreeAddStripMenuItem,
																						this.objectsTreeEditStripMenuItem,
																						this.objectsTreeRemoveStripMenuItem,
																						this.objectsTreeSeparatorMenuItem1,
																						this.actionsTreeCopyStripMenuItem,
																						this.actionsTreePasteStripMenuItem,
																						this.actionsTreeSeparatorMenuItem2,
																						this.objectsTreeMoveUpStripMenuItem,
																						this.objectsTreeMoveDownStripMenuItem});
            this.objectsTreeContextMenuStrip.Name = "objectsTreeContextMenuStrip";
            this.objectsTreeContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.objectsTreeViewContextMenuStrip_Opening);
            //
            // objectsTreeAddStripMenuItem
            //
            this.objectsTreeAddStripMenuItem.Name = "objectsTreeAddStripMenuItem";
            this.objectsTreeAddStripMenuItem.Text = Strings.Add;
            this.objectsTreeAddStripMenuItem.ShortcutKeys = Keys.A | Keys.Control;
            this.objectsTreeAddStripMenuItem.Click += new System.EventHandler(this.objectsTreeAddStripMenuItem_Click);
            //
            // objectsTreeAddGroupStripMenuItem
            //
            this.objectsTreeAddGroupStripMenuItem.Name = "objectsTreeAddGroupStripMenuItem";
            this.objectsTreeAddGroupStripMenuItem.Text = Strings.AddGroup;
            this.objectsTreeAddGroupStripMenuItem.ShortcutKeys = Keys.G | Keys.Control;
            this.objectsTreeAddGroupStripMenuItem.Click += new System.EventHandler(this.objectsTreeAddGroupStripMenuItem_Click);
            //
            // objectsTreeEditStripMenuItem
            //
            this.objectsTreeEditStripMenuItem.Name = "objectsTreeEditGroupStripMenuItem";
            this.objectsTreeEditStripMenuItem.Text = Strings.Edit;
            this.objectsTreeEditStripMenuItem.ShortcutKeys = Keys.E | Keys.Control;
            this.objectsTreeEditStripMenuItem.Click += new System.EventHandler(this.objectsTreeEditStripMenuItem_Click);
            //
            // objectsTreeRemoveStripMenuItem
            //
            this.objectsTreeRemoveStripMenuItem.Name = "objectsTreeRemoveStripMenuItem";
            this.objectsTreeRemoveStripMenuItem.Text = Strings.Remove;
            this.objectsTreeRemoveStripMenuItem.ShortcutKeys = Keys.Delete;
            this.objectsTreeRemoveStripMenuItem.Click += new System.EventHandler(this.objectsTreeRemoveStripMenuItem_Click);
            //
            // actionsTreeCopyStripMenuItem
            //
            this.actionsTreeCopyStripMenuItem.Name = "actionsTreeCopyStripMenuItem";
            this.actionsTreeCopyStripMenuItem.Text = Strings.Copy;
            this.actionsTreeCopyStripMenuItem.ShortcutKeys = Keys.C | Keys.Control;
            this.actionsTreeCopyStripMenuItem.Click += new System.EventHandler(this.actionsTreeCopyStripMenuItem_Click);
            //
            // actionsTreePasteStripMenuItem
            //
            this.actionsTreePasteStripMenuItem.Name = "actionsTreePasteStripMenuItem";
            this.actionsTreePasteStripMenuItem.Text = Strings.Paste;
            this.actionsTreePasteStripMenuItem.ShortcutKeys = Keys.V | Keys.Control;
            this.actionsTreePasteStripMenuItem.Click += new System.EventHandler(this.actionsTreePasteStripMenuItem_Click);
            //
            // objectsTreeMoveUpStripMenuItem
            //
            this.objectsTreeMoveUpStripMenuItem.Name = "objectsTreeMoveUpStripMenuItem";
            this.objectsTreeMoveUpStripMenuItem.Text = Strings.MoveUp;
            this.objectsTreeMoveUpStripMenuItem.ShortcutKeys = Keys.Up | Keys.Control;
            this.objectsTreeMoveUpStripMenuItem.Click += new System.EventHandler(this.objectsTreeMoveUpStripMenuItem_Click);
            //
            // objectsTreeMoveDownStripMenuItem
            //
            this.objectsTreeMoveDownStripMenuItem.Name = "objectsTreeMoveDownStripMenuItem";
            this.objectsTreeMoveDownStripMenuItem.Text = Strings.MoveDown;
            this.objectsTreeMoveDownStripMenuItem.ShortcutKeys = Keys.Down | Keys.Control;
            this.objectsTreeMoveDownStripMenuItem.Click += new System.EventHandler(this.objectsTreeMoveDownStripMenuItem_Click);
            //
            // addGroupButton
            //
            this.addGroupButton.Location = (System.Drawing.Point)resources.GetObject("addGroupButton.Location");
            this.addGroupButton.Name = "addGroupButton";
            this.addGroupButton.Size = (System.Drawing.Size)resources.GetObject("addGroupButton.Size");
            this.addGroupButton.TabIndex = 4;
            this.addGroupButton.Text = Strings.AddGroup;
            this.addGroupButton.UseVisualStyleBackColor = true;
            this.addGroupButton.Click += new System.EventHandler(this.addGroupButton_Click);
            //
            // addButton
            //
            this.addButton.Location = (System.Drawing.Point)resources.GetObject("addButton.Location");
            this.addButton.Name = "addButton";
            this.addButton.Size = (System.Drawing.Size)resources.GetObject("addButton.Size");
            this.addButton.TabIndex = 5;
            this.addButton.Text = Strings.Add;
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            //
            // editButton
            //
            this.editButton.Location = (System.Drawing.Point)resources.GetObject("editButton.Location");
            this.editButton.Name = "editButton";
            this.editButton.Size = (System.Drawing.Size)resources.GetObject("editButton.Size");
            this.editButton.TabIndex = 6;
            this.editButton.Text = Strings.Edit;
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            //
            // removeButton
            //
            this.removeButton.Location = (System.Drawing.Point)resources.GetObject("removeButton.Location");
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = (System.Drawing.Size)resources.GetObject("removeButton.Size");
            this.removeButton.TabIndex = 7;
            this.removeButton.Text = Strings.Remove;
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            //
            // upButton
            //
            this.upButton.ImageIndex = 0;
            this.upButton.ImageList = upDownImageList;
            this.upButton.Location = (System.Drawing.Point)resources.GetObject("upButton.Location");
            this.upButton.Name = "upButton";
            this.upButton.Size = (System.Drawing.Size)resources.GetObject("upButton.Size");
            this.upButton.TabIndex = 8;
            this.upButton.UseVisualStyleBackColor = true;
            this.upButton.Click += new System.EventHandler(this.upButton_Click);
            //
            // downButton
            //
            this.downButton.ImageIndex = 1;
            this.downButton.ImageList = upDownImageList;
            this.downButton.Location = (System.Drawing.Point)resources.GetObject("downButton.Location");
            this.downButton.Name = "downButton";
            this.downButton.Size = (System.Drawing.Size)resources.GetObject("downButton.Size");
            this.downButton.TabIndex = 9;
            this.downButton.UseVisualStyleBackColor = true;
            this.downButton.Click += new System.EventHandler(this.downButton_Click);
            //
            // informationIconLabel
            //
            this.informationIconLabel.Icon = IconLabel.IconType.Information;
            this.informationIconLabel.Location = new System.Drawing.Point(38, 239);
            this.informationIconLabel.Name = "informationIconLabel";
            //
            // informationLabel
            //
            this.informationLabel.Location = new System.Drawing.Point(54, 240);
            this.informationLabel.Name = "informationLabel";
            this.informationLabel.Size = new System.Drawing.Size(456, 29);
            this.informationLabel.TabIndex = 11;
            this.informationLabel.Text = resources.GetString("informationLabel.Text");
            //
            // separatorLabel
            //
            this.separatorLabel.BorderStyle = BorderStyle.Fixed3D;
            this.separatorLabel.Location = new System.Drawing.Point(1, 284);
            this.separatorLabel.Name = "separatorLabel";
            this.separatorLabel.Size = new System.Drawing.Size(607, 2);
            this.separatorLabel.TabIndex = 12;
            //
            // okButton
            //
            this.okButton.Location = (System.Drawing.Point)resources.GetObject("okButton.Location");
            this.okButton.Name = "okButton";
            this.okButton.Size = (System.Drawing.Size)resources.GetObject("okButton.Size");
            this.okButton.TabIndex = 13;
            this.okButton.Text = Strings.Ok;
            this.okButton.UseVisualStyleBackColor = true;
            //
            // cancelButton
            //
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = (System.Drawing.Point)resources.GetObject("cancelButton.Location");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = (System.Drawing.Size)resources.GetObject("cancelButton.Size");
            this.cancelButton.TabIndex = 14;
            this.cancelButton.Text = Strings.Cancel;
            this.cancelButton.UseVisualStyleBackColor = true;
            //
            // applyButton
            //
            this.applyButton.Location = (System.Drawing.Point)resources.GetObject("applyButton.Location");
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = (System.Drawing.Size)resources.GetObject("applyButton.Size");
            this.applyButton.TabIndex = 15;
            this.applyButton.Text = Strings.Apply;
            this.applyButton.UseVisualStyleBackColor = true;
            //
            // ConfigureActiveDirectoryPaneDialog
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
            this.ClientSize = new System.Drawing.Size(609, 332);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.separatorLabel);
            this.Controls.Add(this.informationLabel);
            this.Controls.Add(this.informationIconLabel);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.addGroupButton);
            this.Controls.Add(this.objectsTreeView);
            this.Controls.Add(this.showObjectsRadioButton);
            this.Controls.Add(this.showDomainRadioButton);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigureActiveDirectoryPaneDialog";
            this.Text = resources.GetString("caption.Text");
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
