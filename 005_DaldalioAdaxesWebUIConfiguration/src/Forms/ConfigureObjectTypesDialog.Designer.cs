namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
	using System.ComponentModel;
	using System.Windows.Forms;
	using Daldalio.Adaxes.WinForms.Common.Controls;
	using Daldalio.Adaxes.Web.UI.Configuration.Resources;
	using Daldalio.Adaxes.Web.UI.Configuration.Controls;

	partial class ConfigureObjectTypesDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private GroupBox objectsGridGroupBox;
		private Label objectsGridLabel;
		private CheckBox objectsGridShowAllCheckBox;
		private ObjectTypeListView objectsGridListView;
		private ContextMenuStrip objectsGridListContextMenuStrip;
		private ListViewCopyStripMenuItem objectsGridListCopyStripMenuItem;
		private ListViewToggleStripMenuItem objectsGridListToggleStripMenuItem;
		private ToolStripSeparator objectsGridListSeparatorMenuItem;
		private ListViewSelectAllStripMenuItem objectsGridListSelectAllStripMenuItem;
		private GroupBox browseDialogGroupBox;
		private CheckBox browseDialogShowAllCheckBox;
		private ObjectTypeListView browseDialogListView;
		private Label browseDialogLabel;
		private ContextMenuStrip browseDialogListContextMenuStrip;
		private ListViewCopyStripMenuItem browseDialogListCopyStripMenuItem;
		private ListViewToggleStripMenuItem browseDialogListToggleStripMenuItem;
		private ToolStripSeparator browseDialogListSeparatorMenuItem;
		private ListViewSelectAllStripMenuItem browseDialogListSelectAllStripMenuItem;
		private Button okButton;
		private Button cancelButton;
		private Button applyButton;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureObjectTypesDialog));
			this.objectsGridGroupBox = new System.Windows.Forms.GroupBox();
			this.browseDialogGroupBox = new System.Windows.Forms.GroupBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.applyButton = new System.Windows.Forms.Button();
			this.objectsGridListView = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ObjectTypeListView();
			this.objectsGridShowAllCheckBox = new System.Windows.Forms.CheckBox();
			this.objectsGridLabel = new System.Windows.Forms.Label();
			this.objectsGridListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
			this.objectsGridListCopyStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewCopyStripMenuItem();
			this.objectsGridListToggleStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewToggleStripMenuItem();
			this.objectsGridListSeparatorMenuItem = new System.Windows.Forms.ToolStripSeparator();
			this.objectsGridListSelectAllStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewSelectAllStripMenuItem();
			this.browseDialogLabel = new System.Windows.Forms.Label();
			this.browseDialogListView = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ObjectTypeListView();
			this.browseDialogShowAllCheckBox = new System.Windows.Forms.CheckBox();
			this.browseDialogListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
			this.browseDialogListCopyStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewCopyStripMenuItem();
			this.browseDialogListToggleStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewToggleStripMenuItem();
			this.browseDialogListSeparatorMenuItem = new System.Windows.Forms.ToolStripSeparator();
			this.browseDialogListSelectAllStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewSelectAllStripMenuItem();
			this.objectsGridGroupBox.SuspendLayout();
			this.browseDialogGroupBox.SuspendLayout();
			this.objectsGridListContextMenuStrip.SuspendLayout();
			this.browseDialogListContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// objectsGridGroupBox
			// 
			this.objectsGridGroupBox.Controls.Add(this.objectsGridLabel);
			this.objectsGridGroupBox.Controls.Add(this.objectsGridShowAllCheckBox);
			this.objectsGridGroupBox.Controls.Add(this.objectsGridListView);
			this.objectsGridGroupBox.Location = new System.Drawing.Point(10, 10);
			this.objectsGridGroupBox.Name = "objectsGridGroupBox";
			this.objectsGridGroupBox.Size = new System.Drawing.Size(440, 233);
			this.objectsGridGroupBox.TabIndex = 0;
			this.objectsGridGroupBox.TabStop = false;
			this.objectsGridGroupBox.Text = resources.GetString("objectsGridGroupBox.Text");
			// 
			// browseDialogGroupBox
			// 
			this.browseDialogGroupBox.Controls.Add(this.browseDialogShowAllCheckBox);
			this.browseDialogGroupBox.Controls.Add(this.browseDialogListView);
			this.browseDialogGroupBox.Controls.Add(this.browseDialogLabel);
			this.browseDialogGroupBox.Location = new System.Drawing.Point(10, 259);
			this.browseDialogGroupBox.Name = "browseDialogGroupBox";
			this.browseDialogGroupBox.Size = new System.Drawing.Size(440, 181);
			this.browseDialogGroupBox.TabIndex = 1;
			this.browseDialogGroupBox.TabStop = false;
			this.browseDialogGroupBox.Text = resources.GetString("browseDialogGroupBox.Text");
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = ((System.Drawing.Point)(resources.GetObject("okButton.Location")));
			this.okButton.Name = "okButton";
			this.okButton.Size = ((System.Drawing.Size)(resources.GetObject("okButton.Size")));
			this.okButton.TabIndex = 2;
			this.okButton.Text = Strings.Ok;
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = ((System.Drawing.Point)(resources.GetObject("cancelButton.Location")));
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = ((System.Drawing.Size)(resources.GetObject("cancelButton.Size")));
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = Strings.Cancel;
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// applyButton
			// 
			this.applyButton.Location = ((System.Drawing.Point)(resources.GetObject("applyButton.Location")));
			this.applyButton.Name = "applyButton";
			this.applyButton.Size = ((System.Drawing.Size)(resources.GetObject("applyButton.Size")));
			this.applyButton.TabIndex = 4;
			this.applyButton.Text = Strings.Apply;
			this.applyButton.UseVisualStyleBackColor = true;
			// 
			// objectsGridListView
			// 
			this.objectsGridListView.CheckBoxes = true;
			this.objectsGridListView.ContextMenuStrip = this.objectsGridListContextMenuStrip;
			this.objectsGridListView.Location = new System.Drawing.Point(16, 53);
			this.objectsGridListView.Name = "objectsGridListView";
			this.objectsGridListView.Size = new System.Drawing.Size(407, 140);
			this.objectsGridListView.SortItems = true;
			this.objectsGridListView.TabIndex = 0;
			this.objectsGridListView.UseCompatibleStateImageBehavior = false;
			this.objectsGridListView.Columns.Add("", this.objectsGridListView.Width - SystemInformation.VerticalScrollBarWidth - 4);
			// 
			// objectsGridShowAllCheckBox
			// 
			this.objectsGridShowAllCheckBox.AutoSize = true;
			this.objectsGridShowAllCheckBox.Location = new System.Drawing.Point(16, 200);
			this.objectsGridShowAllCheckBox.Name = "objectsGridShowAllCheckBox";
			this.objectsGridShowAllCheckBox.TabIndex = 1;
			this.objectsGridShowAllCheckBox.Text = resources.GetString("objectsGridShowAllCheckBox.Text");
			this.objectsGridShowAllCheckBox.UseVisualStyleBackColor = true;
			this.objectsGridShowAllCheckBox.Click += new System.EventHandler(this.objectsGridShowAllCheckBox_Click);
			// 
			// objectsGridLabel
			// 
			this.objectsGridLabel.Location = new System.Drawing.Point(14, 21);
			this.objectsGridLabel.Name = "objectsGridLabel";
			this.objectsGridLabel.Size = new System.Drawing.Size(407, 27);
			this.objectsGridLabel.TabIndex = 2;
			this.objectsGridLabel.Text = resources.GetString("objectsGridLabel.Text");
			// 
			// objectsGridListContextMenuStrip
			// 
			this.objectsGridListContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.objectsGridListCopyStripMenuItem,
            this.objectsGridListToggleStripMenuItem,
            this.objectsGridListSeparatorMenuItem,
            this.objectsGridListSelectAllStripMenuItem});
			this.objectsGridListContextMenuStrip.Name = "objectsGridListContextMenuStrip";
			this.objectsGridListContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.objectsGridListContextMenuStrip_Opening);
			// 
			// browseDialogLabel
			// 
			this.browseDialogLabel.Location = new System.Drawing.Point(15, 21);
			this.browseDialogLabel.Name = "browseDialogLabel";
			this.browseDialogLabel.Size = new System.Drawing.Size(407, 27);
			this.browseDialogLabel.TabIndex = 0;
			this.browseDialogLabel.Text = resources.GetString("browseDialogLabel.Text");
			// 
			// browseDialogListView
			// 
			this.browseDialogListView.CheckBoxes = true;
			this.browseDialogListView.ContextMenuStrip = this.browseDialogListContextMenuStrip;
			this.browseDialogListView.Location = new System.Drawing.Point(16, 53);
			this.browseDialogListView.Name = "browseDialogListView";
			this.browseDialogListView.Size = new System.Drawing.Size(407, 89);
			this.browseDialogListView.SortItems = true;
			this.browseDialogListView.TabIndex = 1;
			this.browseDialogListView.UseCompatibleStateImageBehavior = false;
			this.browseDialogListView.Columns.Add("", this.browseDialogListView.Width - SystemInformation.VerticalScrollBarWidth - 4);
			// 
			// browseDialogShowAllCheckBox
			// 
			this.browseDialogShowAllCheckBox.AutoSize = true;
			this.browseDialogShowAllCheckBox.Location = new System.Drawing.Point(16, 149);
			this.browseDialogShowAllCheckBox.Name = "browseDialogShowAllCheckBox";
			this.browseDialogShowAllCheckBox.TabIndex = 2;
			this.browseDialogShowAllCheckBox.Text = resources.GetString("browseDialogShowAllCheckBox.Text");
			this.browseDialogShowAllCheckBox.UseVisualStyleBackColor = true;
			this.browseDialogShowAllCheckBox.Click += new System.EventHandler(this.browseDialogShowAllCheckBox_Click);
			// 
			// browseDialogListContextMenuStrip
			// 
			this.browseDialogListContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.browseDialogListCopyStripMenuItem,
            this.browseDialogListToggleStripMenuItem,
            this.browseDialogListSeparatorMenuItem,
            this.browseDialogListSelectAllStripMenuItem});
			this.browseDialogListContextMenuStrip.Name = "browseDialogListContextMenuStrip";
			this.browseDialogListContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.browseDialogListContextMenuStrip_Opening);
			// 
			// ObjectTypesDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(461, 490);
			this.Controls.Add(this.applyButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.browseDialogGroupBox);
			this.Controls.Add(this.objectsGridGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ObjectTypesDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = resources.GetString("caption.Text");
			this.objectsGridListContextMenuStrip.ResumeLayout(false);
			this.browseDialogListContextMenuStrip.ResumeLayout(false);
			this.objectsGridGroupBox.ResumeLayout(false);
			this.objectsGridGroupBox.PerformLayout();
			this.browseDialogGroupBox.ResumeLayout(false);
			this.browseDialogGroupBox.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
