using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.WinForms.Common.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	partial class SmsSettingsPage
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.ComponentModel.ComponentResourceManager resources;
		private Label defaultMessageLabel;
		private Panel controlPanel;
		private CheckBox allowOnlyDefaultTextCheckBox;
		private Label allowOnlyDefaultTextLabel;
		private TextBoxWithValueRef defaultTextValueRefTextBox;
	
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Design support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.resources = new System.ComponentModel.ComponentResourceManager(typeof(SmsSettingsPage));
			this.controlPanel = new Panel();
			this.defaultMessageLabel = new Label();
			this.defaultTextValueRefTextBox = new TextBoxWithValueRef();
			this.allowOnlyDefaultTextCheckBox = new CheckBox();
			this.allowOnlyDefaultTextLabel = new Label();
			
			this.components = new System.ComponentModel.Container();
	
			this.controlPanel.Controls.Add(this.defaultMessageLabel);
			this.controlPanel.Controls.Add(this.defaultTextValueRefTextBox);
			this.controlPanel.Controls.Add(this.allowOnlyDefaultTextCheckBox);
			this.controlPanel.Controls.Add(this.allowOnlyDefaultTextLabel);
			this.controlPanel.Location = new System.Drawing.Point(10, 0);
			this.controlPanel.Size = new System.Drawing.Size(585, 469);

			this.defaultMessageLabel.AutoSize = true;
			this.defaultMessageLabel.Location = new System.Drawing.Point(17, 62);
			this.defaultMessageLabel.Name = "defaultMessageLabel";
			this.defaultMessageLabel.Size = new System.Drawing.Size(35, 13);
			this.defaultMessageLabel.TabIndex = 0;
			this.defaultMessageLabel.Text = resources.GetString("defaultMessageLabel.Text");
		
			this.defaultTextValueRefTextBox.EditBox.AcceptsReturn = true;
			this.defaultTextValueRefTextBox.Location = new System.Drawing.Point(17, 78);
			this.defaultTextValueRefTextBox.EditBox.Multiline = true;
			this.defaultTextValueRefTextBox.Name = "defaultTextValueRefTextBox";
			this.defaultTextValueRefTextBox.Size = new global::System.Drawing.Size(558, 108);
			this.defaultTextValueRefTextBox.TabIndex = 1;

			this.allowOnlyDefaultTextCheckBox.AutoSize = true;
			this.allowOnlyDefaultTextCheckBox.Location = new global::System.Drawing.Point(17, 191);
			this.allowOnlyDefaultTextCheckBox.Name = "allowOnlyDefaultTextCheckBox";
			this.allowOnlyDefaultTextCheckBox.Size = new global::System.Drawing.Size(535, 20);
			this.allowOnlyDefaultTextCheckBox.TabIndex = 3;
			this.allowOnlyDefaultTextCheckBox.Text = resources.GetString("allowOnlyDefaultTextCheckBox.Text");
			this.allowOnlyDefaultTextCheckBox.UseVisualStyleBackColor = true;

			this.allowOnlyDefaultTextLabel.ForeColor = ColorUtils.FadedWindowTextColor;
			this.allowOnlyDefaultTextLabel.AutoSize = true;
			this.allowOnlyDefaultTextLabel.Location = ((System.Drawing.Point)(resources.GetObject("allowOnlyDefaultTextLabel.Location")));
			this.allowOnlyDefaultTextLabel.Name = "defaultMessageLabel";
			this.allowOnlyDefaultTextLabel.Size = new System.Drawing.Size(35, 13);
			this.allowOnlyDefaultTextLabel.TabIndex = 4;
			this.allowOnlyDefaultTextLabel.Text = resources.GetString("allowOnlyDefaultTextLabel.Text");
	
			// 
			// SmsSettingsPage
			// 
			this.ClientSize = new System.Drawing.Size(585, 469);
			this.Controls.Add(this.controlPanel);
			this.Name = "SmsSettingsPage";
			this.Text = resources.GetString("tabTitle");
	
			this.Controls.SetChildIndex(this.controlPanel, 0);
	
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
