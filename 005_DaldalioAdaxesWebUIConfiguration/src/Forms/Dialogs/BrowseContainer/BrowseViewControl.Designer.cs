namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.BrowseContainer
{
	partial class BrowseViewControl
	{
		private System.ComponentModel.IContainer components = null;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowseViewControl));
			this.panel = new System.Windows.Forms.Panel();
			this.treeView = new System.Windows.Forms.TreeView();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.CancelButton = new System.Windows.Forms.Button();
			this.OkButton = new System.Windows.Forms.Button();
			this.promptLabel = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.bs = new System.Windows.Forms.BindingSource(this.components);
			this.panel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bs)).BeginInit();
			this.SuspendLayout();
			// 
			// panel
			// 
			resources.ApplyResources(this.panel, "panel");
			this.panel.Controls.Add(this.treeView);
			this.panel.Controls.Add(this.CancelButton);
			this.panel.Controls.Add(this.OkButton);
			this.panel.Controls.Add(this.promptLabel);
			this.panel.Name = "panel";
			this.toolTip.SetToolTip(this.panel, resources.GetString("panel.ToolTip"));
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.HideSelection = false;
			this.treeView.ImageList = this.imageList;
			this.treeView.LineColor = System.Drawing.Color.FromArgb(109, 109, 109);
			this.treeView.Name = "treeView";
			this.treeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
				((System.Windows.Forms.TreeNode)(resources.GetObject("treeView.Nodes")))});
			this.treeView.ShowRootLines = false;
			this.toolTip.SetToolTip(this.treeView, resources.GetString("treeView.ToolTip"));
			this.treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "ad-root-16.png");
			this.imageList.Images.SetKeyName(1, "ad-domain-close-16.png");
			this.imageList.Images.SetKeyName(2, "ad-cont-close-16.png");
			this.imageList.Images.SetKeyName(3, "ad-ou-close-16.png");
			this.imageList.Images.SetKeyName(4, "ad-cont-open-16.png");
			this.imageList.Images.SetKeyName(5, "ad-ou-open-16.png");
			this.imageList.Images.SetKeyName(6, "loading.gif");
			// 
			// CancelButton
			// 
			resources.ApplyResources(this.CancelButton, "CancelButton");
			this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButton.Name = "CancelButton";
			this.toolTip.SetToolTip(this.CancelButton, resources.GetString("CancelButton.ToolTip"));
			this.CancelButton.UseVisualStyleBackColor = true;
			// 
			// OkButton
			// 
			resources.ApplyResources(this.OkButton, "OkButton");
			this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkButton.Name = "OkButton";
			this.toolTip.SetToolTip(this.OkButton, resources.GetString("OkButton.ToolTip"));
			this.OkButton.UseVisualStyleBackColor = true;
			this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
			// 
			// promptLabel
			// 
			resources.ApplyResources(this.promptLabel, "promptLabel");
			this.promptLabel.Name = "promptLabel";
			this.toolTip.SetToolTip(this.promptLabel, resources.GetString("promptLabel.ToolTip"));
			// 
			// bs
			// 
			this.bs.AllowNew = false;
			// 
			// BrowseViewControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel);
			this.DoubleBuffered = true;
			this.Name = "BrowseViewControl";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.Load += new System.EventHandler(this.BrowseViewControl_Load);
			this.panel.ResumeLayout(false);
			this.panel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.bs)).EndInit();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Panel panel;
		private System.Windows.Forms.Label promptLabel;
		internal System.Windows.Forms.Button OkButton;
		internal System.Windows.Forms.Button CancelButton;
		private System.Windows.Forms.TreeView treeView;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.BindingSource bs;
	}
}
