namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	partial class ViewObjectsViewCustomizationPagePane
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
				{
					components.Dispose() ;
				}
			base.Dispose( disposing ) ;
		}


		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewObjectsViewCustomizationPagePane));
			this.panel2 = new System.Windows.Forms.Panel();
			this.useCustomizedViewRadioButton = new System.Windows.Forms.RadioButton();
			this.useDefaultViewRadioButton = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.customizeViewButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.panel2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.useCustomizedViewRadioButton);
			this.panel2.Controls.Add(this.useDefaultViewRadioButton);
			this.panel2.Controls.Add(this.groupBox1);
			this.panel2.Name = "panel2";
			// 
			// useCustomizedViewRadioButton
			// 
			resources.ApplyResources(this.useCustomizedViewRadioButton, "useCustomizedViewRadioButton");
			this.useCustomizedViewRadioButton.Name = "useCustomizedViewRadioButton";
			this.useCustomizedViewRadioButton.TabStop = true;
			this.useCustomizedViewRadioButton.UseVisualStyleBackColor = true;
			this.useCustomizedViewRadioButton.CheckedChanged += new System.EventHandler(this.useCustomizedViewRadioButton_CheckedChanged);
			// 
			// useDefaultViewRadioButton
			// 
			resources.ApplyResources(this.useDefaultViewRadioButton, "useDefaultViewRadioButton");
			this.useDefaultViewRadioButton.Name = "useDefaultViewRadioButton";
			this.useDefaultViewRadioButton.TabStop = true;
			this.useDefaultViewRadioButton.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.panel1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.customizeViewButton);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Name = "panel1";
			// 
			// customizeViewButton
			// 
			resources.ApplyResources(this.customizeViewButton, "customizeViewButton");
			this.customizeViewButton.Name = "customizeViewButton";
			this.customizeViewButton.UseVisualStyleBackColor = true;
			this.customizeViewButton.Click += new System.EventHandler(this.CustomizeViewButtonClick);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// ViewObjectsViewCustomizationPagePane
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel2);
			this.Name = "ViewObjectsViewCustomizationPagePane";
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button customizeViewButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton useCustomizedViewRadioButton;
		private System.Windows.Forms.RadioButton useDefaultViewRadioButton;
	}
}
