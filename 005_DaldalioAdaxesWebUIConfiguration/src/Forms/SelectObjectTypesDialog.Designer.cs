using System;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.WinForms.Common.Controls;


namespace Daldalio.Adaxes.Web.UI.Configuration.Forms {
	partial class SelectObjectTypesDialog {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label objectsGridLabel;
		private System.Windows.Forms.CheckBox showAllCheckBox;
		private ObjectTypeListView list;
		private System.Windows.Forms.ContextMenuStrip objectsGridListContextMenuStrip;
		private ListViewCopyStripMenuItem listCopyStripMenuItem;
		private ListViewToggleStripMenuItem listToggleStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator objectsGridListSeparatorMenuItem;
		private ListViewSelectAllStripMenuItem listSelectAllStripMenuItem;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label lineLabel;
		private System.Windows.Forms.ColumnHeader objTypeColumn;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectObjectTypesDialog));
			this.objectsGridLabel = new System.Windows.Forms.Label();
			this.showAllCheckBox = new System.Windows.Forms.CheckBox();
			this.objectsGridListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.listCopyStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewCopyStripMenuItem();
			this.listToggleStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewToggleStripMenuItem();
			this.objectsGridListSeparatorMenuItem = new System.Windows.Forms.ToolStripSeparator();
			this.listSelectAllStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewSelectAllStripMenuItem();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.lineLabel = new System.Windows.Forms.Label();
			this.list = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ObjectTypeListView();
			this.objTypeColumn = new System.Windows.Forms.ColumnHeader();
			this.objectsGridListContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// objectsGridLabel
			// 
			resources.ApplyResources(this.objectsGridLabel, "objectsGridLabel");
			this.objectsGridLabel.Name = "objectsGridLabel";
			// 
			// showAllCheckBox
			// 
			resources.ApplyResources(this.showAllCheckBox, "showAllCheckBox");
			this.showAllCheckBox.Name = "showAllCheckBox";
			this.showAllCheckBox.UseVisualStyleBackColor = true;
			this.showAllCheckBox.Click += new System.EventHandler(this.showAllCheckBox_Click);
			// 
			// objectsGridListContextMenuStrip
			// 
			resources.ApplyResources(this.objectsGridListContextMenuStrip, "objectsGridListContextMenuStrip");
			this.objectsGridListContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.listCopyStripMenuItem,
            this.listToggleStripMenuItem,
            this.objectsGridListSeparatorMenuItem,
            this.listSelectAllStripMenuItem});
			this.objectsGridListContextMenuStrip.Name = "objectsGridListContextMenuStrip";
			this.objectsGridListContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.listContextMenuStrip_Opening);
			// 
			// listCopyStripMenuItem
			// 
			resources.ApplyResources(this.listCopyStripMenuItem, "listCopyStripMenuItem");
			this.listCopyStripMenuItem.Name = "listCopyStripMenuItem";
			// 
			// listToggleStripMenuItem
			// 
			resources.ApplyResources(this.listToggleStripMenuItem, "listToggleStripMenuItem");
			this.listToggleStripMenuItem.ColumnIndex = 0;
			this.listToggleStripMenuItem.Name = "listToggleStripMenuItem";
			// 
			// objectsGridListSeparatorMenuItem
			// 
			resources.ApplyResources(this.objectsGridListSeparatorMenuItem, "objectsGridListSeparatorMenuItem");
			this.objectsGridListSeparatorMenuItem.Name = "objectsGridListSeparatorMenuItem";
			// 
			// listSelectAllStripMenuItem
			// 
			resources.ApplyResources(this.listSelectAllStripMenuItem, "listSelectAllStripMenuItem");
			this.listSelectAllStripMenuItem.Name = "listSelectAllStripMenuItem";
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.Text = Strings.Ok;
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Text = Strings.Cancel;
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// lineLabel
			// 
			resources.ApplyResources(this.lineLabel, "lineLabel");
			this.lineLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lineLabel.Name = "lineLabel";
			// 
			// list
			// 
			resources.ApplyResources(this.list, "list");
			this.list.CheckBoxes = true;
			this.list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.objTypeColumn});
			this.list.ContextMenuStrip = this.objectsGridListContextMenuStrip;
			this.list.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.list.Name = "list";
			this.list.OwnerDraw = true;
			this.list.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.list.SortItems = true;
			this.list.UseCompatibleStateImageBehavior = false;
			this.list.View = System.Windows.Forms.View.Details;
			this.list.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.list_ItemChecked);
			this.list.ClientSizeChanged += new System.EventHandler(this.list_ClientSizeChanged);
			// 
			// objTypeColumn
			// 
			resources.ApplyResources(this.objTypeColumn, "objTypeColumn");
			// 
			// SelectObjectTypesDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AcceptButton = this.okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.lineLabel);
			this.Controls.Add(this.objectsGridLabel);
			this.Controls.Add(this.showAllCheckBox);
			this.Controls.Add(this.list);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectObjectTypesDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.objectsGridListContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
