namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.O365
{
	internal partial class O365ParametersView
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.BindingSource bs;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.CheckBox licensesCheck;
		private System.Windows.Forms.CheckBox signInStatusCheck;
		private System.Windows.Forms.CheckBox locationCheck;
		private System.Windows.Forms.CheckBox tenantCheck;
		private System.Windows.Forms.GroupBox licensesGBox;
		private System.Windows.Forms.Panel licensesPanel;
		private System.Windows.Forms.CheckedListBox licensesLBox;
		private System.Windows.Forms.RadioButton filterLicensesRb;
		private System.Windows.Forms.RadioButton allLicensesRb;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.bs = new System.Windows.Forms.BindingSource(this.components);
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.licensesCheck = new System.Windows.Forms.CheckBox();
			this.signInStatusCheck = new System.Windows.Forms.CheckBox();
			this.locationCheck = new System.Windows.Forms.CheckBox();
			this.tenantCheck = new System.Windows.Forms.CheckBox();
			this.licensesGBox = new System.Windows.Forms.GroupBox();
			this.licensesPanel = new System.Windows.Forms.Panel();
			this.licensesLBox = new System.Windows.Forms.CheckedListBox();
			this.filterLicensesRb = new System.Windows.Forms.RadioButton();
			this.allLicensesRb = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.bs)).BeginInit();
			this.licensesGBox.SuspendLayout();
			this.licensesPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// bs
			// 
			this.bs.AllowNew = false;
			// 
			// licensesCheck
			// 
			this.licensesCheck.AutoSize = true;
			this.licensesCheck.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.licensesCheck.Location = new System.Drawing.Point(14, 72);
			this.licensesCheck.Margin = new System.Windows.Forms.Padding(21, 0, 3, 6);
			this.licensesCheck.Name = "licensesCheck";
			this.licensesCheck.Size = new System.Drawing.Size(68, 17);
			this.licensesCheck.TabIndex = 15;
			this.licensesCheck.Text = "Licenses";
			this.licensesCheck.UseVisualStyleBackColor = true;
			// 
			// signInStatusCheck
			// 
			this.signInStatusCheck.AutoSize = true;
			this.signInStatusCheck.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.signInStatusCheck.Location = new System.Drawing.Point(14, 49);
			this.signInStatusCheck.Margin = new System.Windows.Forms.Padding(21, 0, 3, 6);
			this.signInStatusCheck.Name = "signInStatusCheck";
			this.signInStatusCheck.Size = new System.Drawing.Size(89, 17);
			this.signInStatusCheck.TabIndex = 14;
			this.signInStatusCheck.Text = "Sign-in status";
			this.signInStatusCheck.UseVisualStyleBackColor = true;
			// 
			// locationCheck
			// 
			this.locationCheck.AutoSize = true;
			this.locationCheck.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.locationCheck.Location = new System.Drawing.Point(14, 26);
			this.locationCheck.Margin = new System.Windows.Forms.Padding(21, 0, 3, 6);
			this.locationCheck.Name = "locationCheck";
			this.locationCheck.Size = new System.Drawing.Size(67, 17);
			this.locationCheck.TabIndex = 13;
			this.locationCheck.Text = "Location";
			this.locationCheck.UseVisualStyleBackColor = true;
			// 
			// tenantCheck
			// 
			this.tenantCheck.AutoSize = true;
			this.tenantCheck.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.tenantCheck.Location = new System.Drawing.Point(14, 3);
			this.tenantCheck.Margin = new System.Windows.Forms.Padding(21, 0, 3, 6);
			this.tenantCheck.Name = "tenantCheck";
			this.tenantCheck.Size = new System.Drawing.Size(60, 17);
			this.tenantCheck.TabIndex = 11;
			this.tenantCheck.Text = "Tenant";
			this.tenantCheck.UseVisualStyleBackColor = true;
			// 
			// licensesGBox
			// 
			this.licensesGBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.licensesGBox.Controls.Add(this.licensesPanel);
			this.licensesGBox.Location = new System.Drawing.Point(3, 74);
			this.licensesGBox.Name = "licensesGBox";
			this.licensesGBox.Size = new System.Drawing.Size(404, 208);
			this.licensesGBox.TabIndex = 12;
			this.licensesGBox.TabStop = false;
			// 
			// licensesPanel
			// 
			this.licensesPanel.Controls.Add(this.licensesLBox);
			this.licensesPanel.Controls.Add(this.filterLicensesRb);
			this.licensesPanel.Controls.Add(this.allLicensesRb);
			this.licensesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.licensesPanel.Location = new System.Drawing.Point(3, 16);
			this.licensesPanel.Margin = new System.Windows.Forms.Padding(0);
			this.licensesPanel.Name = "licensesPanel";
			this.licensesPanel.Size = new System.Drawing.Size(398, 189);
			this.licensesPanel.TabIndex = 0;
			// 
			// licensesLBox
			// 
			this.licensesLBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.licensesLBox.CausesValidation = false;
			this.licensesLBox.CheckOnClick = true;
			this.licensesLBox.Items.AddRange(new object[] {
				"Item 01",
				"Item 02"});
			this.licensesLBox.Location = new System.Drawing.Point(48, 54);
			this.licensesLBox.Name = "licensesLBox";
			this.licensesLBox.Size = new System.Drawing.Size(337, 124);
			this.licensesLBox.TabIndex = 2;
			// 
			// filterLicensesRb
			// 
			this.filterLicensesRb.AutoSize = true;
			this.filterLicensesRb.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.filterLicensesRb.Location = new System.Drawing.Point(29, 30);
			this.filterLicensesRb.Name = "filterLicensesRb";
			this.filterLicensesRb.Size = new System.Drawing.Size(180, 17);
			this.filterLicensesRb.TabIndex = 1;
			this.filterLicensesRb.TabStop = true;
			this.filterLicensesRb.Text = "Show only the following licenses:";
			this.filterLicensesRb.UseVisualStyleBackColor = true;
			// 
			// allLicensesRb
			// 
			this.allLicensesRb.AutoSize = true;
			this.allLicensesRb.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.allLicensesRb.Location = new System.Drawing.Point(29, 7);
			this.allLicensesRb.Name = "allLicensesRb";
			this.allLicensesRb.Size = new System.Drawing.Size(106, 17);
			this.allLicensesRb.TabIndex = 0;
			this.allLicensesRb.TabStop = true;
			this.allLicensesRb.Text = "Show all licenses";
			this.allLicensesRb.UseVisualStyleBackColor = true;
			// 
			// O365ParametersView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.licensesCheck);
			this.Controls.Add(this.signInStatusCheck);
			this.Controls.Add(this.locationCheck);
			this.Controls.Add(this.tenantCheck);
			this.Controls.Add(this.licensesGBox);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "O365ParametersView";
			this.Size = new System.Drawing.Size(408, 283);
			((System.ComponentModel.ISupportInitialize)(this.bs)).EndInit();
			this.licensesGBox.ResumeLayout(false);
			this.licensesPanel.ResumeLayout(false);
			this.licensesPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
