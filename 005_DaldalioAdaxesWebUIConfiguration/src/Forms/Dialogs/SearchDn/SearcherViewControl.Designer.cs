namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn
{
    internal partial class SearcherViewControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearcherViewControl));
            this.list = new System.Windows.Forms.ListView();
            this.nameColHeader = new System.Windows.Forms.ColumnHeader();
            this.parentColHeader = new System.Windows.Forms.ColumnHeader();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.searchTbox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.searchButton = new System.Windows.Forms.Button();
            this.lookInLabel = new System.Windows.Forms.Label();
            this.searchProgressPbox = new System.Windows.Forms.PictureBox();
            this.objectTypesButton = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.promptLabel = new System.Windows.Forms.Label();
            this.showContainerCheck = new System.Windows.Forms.CheckBox();
            this.stopButton = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.countLabel = new System.Windows.Forms.Label();
            this.panel = new System.Windows.Forms.Panel();
            this.lookInCombo = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ImageComboBox.ImageComboBox();
            this.bs = new System.Windows.Forms.BindingSource(this.components);
            this.searchHelpToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.searchProgressPbox)).BeginInit();
            this.panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bs)).BeginInit();
            this.SuspendLayout();
            // 
            // list
            // 
            this.list.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            resources.ApplyResources(this.list, "list");
            this.list.AutoArrange = false;
            this.list.CausesValidation = false;
            this.list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameColHeader,
            this.parentColHeader});
            this.list.FullRowSelect = true;
            this.list.HideSelection = false;
            this.list.MultiSelect = false;
            this.list.Name = "list";
            this.list.ShowGroups = false;
            this.list.SmallImageList = this.imageList;
            this.list.UseCompatibleStateImageBehavior = false;
            this.list.View = System.Windows.Forms.View.Details;
            this.list.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.list_ColumnClick);
            this.list.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.list_ColumnWidthChanged);
            this.list.ItemActivate += new System.EventHandler(this.list_ItemActivate);
            this.list.SelectedIndexChanged += new System.EventHandler(this.list_SelectedIndexChanged);
            this.list.Resize += new System.EventHandler(this.list_Resize);
            // 
            // nameColHeader
            // 
            resources.ApplyResources(this.nameColHeader, "nameColHeader");
            // 
            // parentColHeader
            // 
            resources.ApplyResources(this.parentColHeader, "parentColHeader");
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "domain.small.png");
            this.imageList.Images.SetKeyName(1, "container.small.png");
            this.imageList.Images.SetKeyName(2, "ou.small.png");
            // 
            // searchTbox
            // 
            resources.ApplyResources(this.searchTbox, "searchTbox");
            this.searchTbox.Name = "searchTbox";
            this.searchHelpToolTip.SetToolTip(this.searchTbox, resources.GetString("searchTbox.ToolTip"));
            this.searchTbox.Enter += new System.EventHandler(this.searchTbox_Enter);
            this.searchTbox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.searchTbox_KeyUp);
            this.searchTbox.Leave += new System.EventHandler(this.searchTbox_Leave);
            // 
            // browseButton
            // 
            resources.ApplyResources(this.browseButton, "browseButton");
            this.browseButton.Name = "browseButton";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // searchButton
            // 
            resources.ApplyResources(this.searchButton, "searchButton");
            this.searchButton.Name = "searchButton";
            this.searchButton.UseVisualStyleBackColor = true;
            this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
            // 
            // lookInLabel
            // 
            resources.ApplyResources(this.lookInLabel, "lookInLabel");
            this.lookInLabel.Name = "lookInLabel";
            // 
            // searchProgressPbox
            // 
            resources.ApplyResources(this.searchProgressPbox, "searchProgressPbox");
            this.searchProgressPbox.Image = ((System.Drawing.Image)(Properties.Resources.InProgress16));
            this.searchProgressPbox.Name = "searchProgressPbox";
            this.searchProgressPbox.TabStop = false;
            // 
            // objectTypesButton
            // 
            resources.ApplyResources(this.objectTypesButton, "objectTypesButton");
            this.objectTypesButton.Name = "objectTypesButton";
            this.objectTypesButton.UseVisualStyleBackColor = true;
            this.objectTypesButton.Click += new System.EventHandler(this.objectTypesButton_Click);
            // 
            // OkButton
            // 
            resources.ApplyResources(this.OkButton, "OkButton");
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Name = "OkButton";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // CancelButton
            // 
            resources.ApplyResources(this.CancelButton, "CancelButton");
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // promptLabel
            // 
            this.promptLabel.AutoEllipsis = true;
            resources.ApplyResources(this.promptLabel, "promptLabel");
            this.promptLabel.Name = "promptLabel";
            // 
            // showContainerCheck
            // 
            resources.ApplyResources(this.showContainerCheck, "showContainerCheck");
            this.showContainerCheck.Name = "showContainerCheck";
            this.showContainerCheck.UseVisualStyleBackColor = true;
            this.showContainerCheck.CheckedChanged += new System.EventHandler(this.showContainerCheck_CheckedChanged);
            // 
            // stopButton
            // 
            resources.ApplyResources(this.stopButton, "stopButton");
            this.stopButton.Name = "stopButton";
            this.stopButton.UseVisualStyleBackColor = true;
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
            // 
            // countLabel
            // 
            resources.ApplyResources(this.countLabel, "countLabel");
            this.countLabel.Name = "countLabel";
            // 
            // panel
            // 
            this.panel.Controls.Add(this.countLabel);
            this.panel.Controls.Add(this.searchProgressPbox);
            this.panel.Controls.Add(this.stopButton);
            this.panel.Controls.Add(this.showContainerCheck);
            this.panel.Controls.Add(this.promptLabel);
            this.panel.Controls.Add(this.lookInCombo);
            this.panel.Controls.Add(this.CancelButton);
            this.panel.Controls.Add(this.OkButton);
            this.panel.Controls.Add(this.objectTypesButton);
            this.panel.Controls.Add(this.lookInLabel);
            this.panel.Controls.Add(this.browseButton);
            this.panel.Controls.Add(this.searchTbox);
            this.panel.Controls.Add(this.list);
            this.panel.Controls.Add(this.searchButton);
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            // 
            // lookInCombo
            // 
            resources.ApplyResources(this.lookInCombo, "lookInCombo");
            this.lookInCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lookInCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lookInCombo.FormattingEnabled = true;
            this.lookInCombo.ImageList = this.imageList;
            this.lookInCombo.Name = "lookInCombo";
            this.lookInCombo.DropDown += new System.EventHandler(this.lookInCombo_DropDown);
            // 
            // bs
            // 
            this.bs.AllowNew = false;
            // 
            // searchHelpToolTip
            // 
            this.searchHelpToolTip.AutoPopDelay = 5000;
            this.searchHelpToolTip.InitialDelay = 300;
            this.searchHelpToolTip.ReshowDelay = 100;
            this.searchHelpToolTip.UseAnimation = false;
            this.searchHelpToolTip.UseFading = false;
            // 
            // SearcherViewControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CausesValidation = false;
            this.Controls.Add(this.panel);
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(550, 0);
            this.Name = "SearcherViewControl";
            this.Load += new System.EventHandler(this.SearcherViewControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.searchProgressPbox)).EndInit();
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bs)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView list;
        private System.Windows.Forms.TextBox searchTbox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.PictureBox searchProgressPbox;
        private System.Windows.Forms.Button searchButton;
        private System.Windows.Forms.Label lookInLabel;
        private System.Windows.Forms.ColumnHeader nameColHeader;
        private System.Windows.Forms.ColumnHeader parentColHeader;
        private System.Windows.Forms.Button objectTypesButton;
        private System.Windows.Forms.ImageList imageList;
        private Daldalio.Adaxes.Web.UI.Configuration.Controls.ImageComboBox.ImageComboBox lookInCombo;
        private System.Windows.Forms.Label promptLabel;
        private System.Windows.Forms.CheckBox showContainerCheck;
        private System.Windows.Forms.Button stopButton;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.BindingSource bs;
        internal System.Windows.Forms.Button OkButton;
        internal System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Label countLabel;
        private System.Windows.Forms.ToolTip searchHelpToolTip;
        private System.Windows.Forms.Panel panel;
    }
}
