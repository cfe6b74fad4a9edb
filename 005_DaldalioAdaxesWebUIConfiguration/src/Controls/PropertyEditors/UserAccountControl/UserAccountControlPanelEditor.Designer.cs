namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.UserAccountControl
{
	partial class UserAccountControlPanelEditor
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserAccountControlPanelEditor));
			System.Windows.Forms.DataGridViewCellStyle designationDataGridViewTextBoxColumnCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
			this.bs = new System.Windows.Forms.BindingSource(this.components);
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.checkAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.uncheckAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toggleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.containerPanel = new System.Windows.Forms.Panel();
			this.grid = new System.Windows.Forms.DataGridView();
			this.payloadDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.designationDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.isCheckedDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.bs)).BeginInit();
			this.contextMenu.SuspendLayout();
			this.containerPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			this.SuspendLayout();
			// 
			// bs
			// 
			this.bs.DataSource = typeof(SectionFieldParams.UserAccountControl.DataItem);
			// 
			// contextMenu
			// 
			resources.ApplyResources(this.contextMenu, "contextMenu");
			this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.checkAllMenuItem,
            this.uncheckAllMenuItem,
            this.toggleToolStripMenuItem,
            this.toolStripMenuItem1,
            this.selectAllToolStripMenuItem});
			this.contextMenu.Name = "contextMenu";
			this.toolTip.SetToolTip(this.contextMenu, resources.GetString("contextMenu.ToolTip"));
			this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
			// 
			// checkAllMenuItem
			// 
			resources.ApplyResources(this.checkAllMenuItem, "checkAllMenuItem");
			this.checkAllMenuItem.Name = "checkAllMenuItem";
			this.checkAllMenuItem.Click += new System.EventHandler(this.checkAllMenuItem_Click);
			// 
			// uncheckAllMenuItem
			// 
			resources.ApplyResources(this.uncheckAllMenuItem, "uncheckAllMenuItem");
			this.uncheckAllMenuItem.Name = "uncheckAllMenuItem";
			this.uncheckAllMenuItem.Click += new System.EventHandler(this.uncheckAllMenuItem_Click);
			// 
			// toggleToolStripMenuItem
			// 
			resources.ApplyResources(this.toggleToolStripMenuItem, "toggleToolStripMenuItem");
			this.toggleToolStripMenuItem.Name = "toggleToolStripMenuItem";
			this.toggleToolStripMenuItem.Click += new System.EventHandler(this.toggleToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			// 
			// selectAllToolStripMenuItem
			// 
			resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
			this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
			this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
			// 
			// toolTip
			// 
			this.toolTip.AutomaticDelay = 100;
			this.toolTip.IsBalloon = true;
			// 
			// containerPanel
			// 
			resources.ApplyResources(this.containerPanel, "containerPanel");
			this.containerPanel.Controls.Add(this.grid);
			this.containerPanel.Name = "containerPanel";
			this.toolTip.SetToolTip(this.containerPanel, resources.GetString("containerPanel.ToolTip"));
			// 
			// grid
			// 
			resources.ApplyResources(this.grid, "grid");
			this.grid.AllowUserToAddRows = false;
			this.grid.AllowUserToDeleteRows = false;
			this.grid.AllowUserToResizeColumns = false;
			this.grid.AllowUserToResizeRows = false;
			this.grid.AutoGenerateColumns = false;
			this.grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.grid.BackgroundColor = System.Drawing.SystemColors.Control;
			this.grid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.grid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
			this.grid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			designationDataGridViewTextBoxColumnCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			designationDataGridViewTextBoxColumnCellStyle.BackColor = System.Drawing.SystemColors.Control;
			designationDataGridViewTextBoxColumnCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			designationDataGridViewTextBoxColumnCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
			designationDataGridViewTextBoxColumnCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			designationDataGridViewTextBoxColumnCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			designationDataGridViewTextBoxColumnCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.grid.ColumnHeadersDefaultCellStyle = designationDataGridViewTextBoxColumnCellStyle;
			this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.grid.ColumnHeadersVisible = false;
			this.grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.payloadDataGridViewTextBoxColumn,
            this.designationDataGridViewTextBoxColumn,
            this.isCheckedDataGridViewCheckBoxColumn});
			this.grid.DataSource = this.bs;
			this.grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.grid.Name = "grid";
			this.grid.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.grid.RowHeadersVisible = false;
			this.grid.RowTemplate.ContextMenuStrip = this.contextMenu;
			this.grid.RowTemplate.Height = 26;
			this.grid.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.grid.ShowCellErrors = false;
			this.grid.ShowEditingIcon = false;
			this.grid.ShowRowErrors = false;
			this.grid.StandardTab = true;
			this.toolTip.SetToolTip(this.grid, resources.GetString("grid.ToolTip"));
			this.grid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellDoubleClick);
			this.grid.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.grid_KeyPress);
			// 
			// payloadDataGridViewTextBoxColumn
			// 
			this.payloadDataGridViewTextBoxColumn.DataPropertyName = "Payload";
			resources.ApplyResources(this.payloadDataGridViewTextBoxColumn, "payloadDataGridViewTextBoxColumn");
			this.payloadDataGridViewTextBoxColumn.Name = "payloadDataGridViewTextBoxColumn";
			this.payloadDataGridViewTextBoxColumn.ReadOnly = true;
			// 
			// designationDataGridViewTextBoxColumn
			// 
			this.designationDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.designationDataGridViewTextBoxColumn.DataPropertyName = "Designation";
			this.designationDataGridViewTextBoxColumn.FillWeight = 169.5432F;
			resources.ApplyResources(this.designationDataGridViewTextBoxColumn, "designationDataGridViewTextBoxColumn");
			this.designationDataGridViewTextBoxColumn.Name = "designationDataGridViewTextBoxColumn";
			this.designationDataGridViewTextBoxColumn.ReadOnly = true;
			// 
			// isCheckedDataGridViewCheckBoxColumn
			// 
			this.isCheckedDataGridViewCheckBoxColumn.DataPropertyName = "IsChecked";
			this.isCheckedDataGridViewCheckBoxColumn.FillWeight = 30.45686F;
			resources.ApplyResources(this.isCheckedDataGridViewCheckBoxColumn, "isCheckedDataGridViewCheckBoxColumn");
			this.isCheckedDataGridViewCheckBoxColumn.Name = "isCheckedDataGridViewCheckBoxColumn";
			// 
			// UserAccountControlPanelEditor
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.containerPanel);
			this.Name = "UserAccountControlPanelEditor";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			((System.ComponentModel.ISupportInitialize)(this.bs)).EndInit();
			this.contextMenu.ResumeLayout(false);
			this.containerPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Panel containerPanel;
		private System.Windows.Forms.DataGridView grid;
		private System.Windows.Forms.DataGridViewTextBoxColumn payloadDataGridViewTextBoxColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn designationDataGridViewTextBoxColumn;
		private System.Windows.Forms.DataGridViewCheckBoxColumn isCheckedDataGridViewCheckBoxColumn;
		private System.Windows.Forms.BindingSource bs;
		private System.Windows.Forms.ContextMenuStrip contextMenu;
		private System.Windows.Forms.ToolStripMenuItem checkAllMenuItem;
		private System.Windows.Forms.ToolStripMenuItem uncheckAllMenuItem;
		private System.Windows.Forms.ToolStripMenuItem toggleToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
	}
}
