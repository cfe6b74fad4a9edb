namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration
{
	partial class InterfaceTypesPageContent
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InterfaceTypesPageContent));
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.configMapsBs = new System.Windows.Forms.BindingSource(this.components);
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toggleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.grid = new System.Windows.Forms.DataGridView();
			this.dstConfigsBs = new System.Windows.Forms.BindingSource(this.components);
			this.checkedDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.srcDesignationDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dstConfigColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.contextMenu.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.configMapsBs)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dstConfigsBs)).BeginInit();
			this.SuspendLayout();
			// 
			// contextMenu
			// 
			this.contextMenu.DataBindings.Add(new System.Windows.Forms.Binding("Tag", this.configMapsBs, "Checked", true));
			resources.ApplyResources(this.contextMenu, "contextMenu");
			this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.toggleToolStripMenuItem,
            this.toolStripMenuItem1,
            this.selectAllToolStripMenuItem});
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuOpening);
			// 
			// configMapsBs
			// 
			this.configMapsBs.AllowNew = false;
			this.configMapsBs.DataSource = typeof(Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration.ConfigurationMapItem);
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.CopyToolStripMenuItemClick);
			// 
			// toggleToolStripMenuItem
			// 
			this.toggleToolStripMenuItem.Name = "toggleToolStripMenuItem";
			resources.ApplyResources(this.toggleToolStripMenuItem, "toggleToolStripMenuItem");
			this.toggleToolStripMenuItem.Click += new System.EventHandler(this.ToggleToolStripMenuItemClick);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// selectAllToolStripMenuItem
			// 
			this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
			resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
			this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.SelectAllToolStripMenuItemClick);
			// 
			// grid
			// 
			this.grid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.grid.AllowUserToAddRows = false;
			this.grid.AllowUserToDeleteRows = false;
			this.grid.AllowUserToResizeColumns = false;
			this.grid.AllowUserToResizeRows = false;
			this.grid.AutoGenerateColumns = false;
			this.grid.BackgroundColor = System.Drawing.SystemColors.Window;
			this.grid.CausesValidation = false;
			this.grid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
			this.grid.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			this.grid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.checkedDataGridViewCheckBoxColumn,
            this.srcDesignationDataGridViewTextBoxColumn,
            this.dstConfigColumn});
			this.grid.ContextMenuStrip = this.contextMenu;
			this.grid.DataSource = this.configMapsBs;
			resources.ApplyResources(this.grid, "grid");
			this.grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.grid.Name = "grid";
			this.grid.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.grid.RowHeadersVisible = false;
			this.grid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
			this.grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.grid.ShowCellErrors = false;
			this.grid.ShowCellToolTips = false;
			this.grid.ShowEditingIcon = false;
			this.grid.ShowRowErrors = false;
			this.grid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.GridCellClick);
			this.grid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.GridCellDoubleClick);
			this.grid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.grid_CellFormatting);
			this.grid.CurrentCellDirtyStateChanged += new System.EventHandler(this.GridCurrentCellDirtyStateChanged);
			this.grid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.GridDataError);
			this.grid.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.grid_EditingControlShowing);
			this.grid.Validating += new System.ComponentModel.CancelEventHandler(this.GridValidating);
			// 
			// dstConfigsBs
			// 
			this.dstConfigsBs.AllowNew = false;
			this.dstConfigsBs.DataSource = typeof(Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration.DestinationConfigItem);
			// 
			// checkedDataGridViewCheckBoxColumn
			// 
			this.checkedDataGridViewCheckBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.checkedDataGridViewCheckBoxColumn.DataPropertyName = "Checked";
			this.checkedDataGridViewCheckBoxColumn.FalseValue = "False";
			resources.ApplyResources(this.checkedDataGridViewCheckBoxColumn, "checkedDataGridViewCheckBoxColumn");
			this.checkedDataGridViewCheckBoxColumn.Name = "checkedDataGridViewCheckBoxColumn";
			this.checkedDataGridViewCheckBoxColumn.TrueValue = "True";
			// 
			// srcDesignationDataGridViewTextBoxColumn
			// 
			this.srcDesignationDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.srcDesignationDataGridViewTextBoxColumn.DataPropertyName = "SourceConfigName";
			this.srcDesignationDataGridViewTextBoxColumn.FillWeight = 50F;
			resources.ApplyResources(this.srcDesignationDataGridViewTextBoxColumn, "srcDesignationDataGridViewTextBoxColumn");
			this.srcDesignationDataGridViewTextBoxColumn.Name = "srcDesignationDataGridViewTextBoxColumn";
			this.srcDesignationDataGridViewTextBoxColumn.ReadOnly = true;
			this.srcDesignationDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			// 
			// dstConfigColumn
			// 
			this.dstConfigColumn.AutoComplete = false;
			this.dstConfigColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dstConfigColumn.DataPropertyName = "DestinationConfig";
			this.dstConfigColumn.DataSource = this.dstConfigsBs;
			this.dstConfigColumn.DisplayMember = "DisplayName";
			this.dstConfigColumn.ValueMember = "Self";
			this.dstConfigColumn.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
			this.dstConfigColumn.FillWeight = 50F;
			resources.ApplyResources(this.dstConfigColumn, "dstConfigColumn");
			this.dstConfigColumn.Name = "dstConfigColumn";
			this.dstConfigColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			// 
			// InterfaceTypesPageContent
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.grid);
			this.Name = "InterfaceTypesPageContent";
			this.contextMenu.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.configMapsBs)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dstConfigsBs)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.BindingSource dstConfigsBs;
		private System.Windows.Forms.BindingSource configMapsBs;
		private System.Windows.Forms.ContextMenuStrip contextMenu;
		private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem toggleToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
		private System.Windows.Forms.DataGridView grid;
		private System.Windows.Forms.DataGridViewCheckBoxColumn checkedDataGridViewCheckBoxColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn srcDesignationDataGridViewTextBoxColumn;
		private System.Windows.Forms.DataGridViewComboBoxColumn dstConfigColumn;
	}
}
