using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
    partial class SmsSettingsPage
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(SmsSettingsPage));
            this.controlPanel = new System.Windows.Forms.Panel();
            this.defaultMessageLabel = new System.Windows.Forms.Label();
            this.defaultTextValueRefTextBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef();
            this.allowOnlyDefaultTextCheckBox = new System.Windows.Forms.CheckBox();
            this.allowOnlyDefaultTextLabel = new System.Windows.Forms.Label();
            this.components = new System.ComponentModel.Container();
            this.controlPanel.Controls.Add(this.defaultMessageLabel);
            this.controlPanel.Controls.Add(this.defaultTextValueRefTextBox);
            this.controlPanel.Controls.Add(this.allowOnlyDefaultTextCheckBox);
            this.controlPanel.Controls.Add(this.allowOnlyDefaultTextLabel);
            this.controlPanel.Location = new System.Drawing.Point(10, 0);
            this.controlPanel.Size = new System.Drawing.Size(585, 469);
            // 
            // defaultMessageLabel
            // 
            this.defaultMessageLabel.AutoSize = true;
            this.defaultMessageLabel.Location = new System.Drawing.Point(17, 62);
            this.defaultMessageLabel.Name = "defaultMessageLabel";
            this.defaultMessageLabel.Size = new System.Drawing.Size(35, 13);
            this.defaultMessageLabel.TabIndex = 0;
            this.defaultMessageLabel.Text = resources.GetString("defaultMessageLabel.Text");
            // 
            // defaultTextValueRefTextBox
            //
            this.defaultTextValueRefTextBox.EditBox.AcceptsReturn = true;
            this.defaultTextValueRefTextBox.Location = new System.Drawing.Point(17, 78);
            this.defaultTextValueRefTextBox.EditBox.Multiline = true;
            this.defaultTextValueRefTextBox.Name = "defaultTextValueRefTextBox";
            this.defaultTextValueRefTextBox.Size = new System.Drawing.Size(558, 108);
            this.defaultTextValueRefTextBox.TabIndex = 1;
            // 
            // allowOnlyDefaultTextCheckBox
            // 
            this.allowOnlyDefaultTextCheckBox.AutoSize = true;
            this.allowOnlyDefaultTextCheckBox.Location = new System.Drawing.Point(17, 191);
            this.allowOnlyDefaultTextCheckBox.Name = "allowOnlyDefaultTextCheckBox";
            this.allowOnlyDefaultTextCheckBox.Size = new System.Drawing.Size(535, 20);
            this.allowOnlyDefaultTextCheckBox.TabIndex = 3;
            this.allowOnlyDefaultTextCheckBox.Text = resources.GetString("allowOnlyDefaultTextCheckBox.Text");
            this.allowOnlyDefaultTextCheckBox.UseVisualStyleBackColor = true;
            // 
            // allowOnlyDefaultTextLabel
            // 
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
        private System.Windows.Forms.Label defaultMessageLabel;
        private System.Windows.Forms.Panel controlPanel;
        private System.Windows.Forms.CheckBox allowOnlyDefaultTextCheckBox;
        private System.Windows.Forms.Label allowOnlyDefaultTextLabel;
        private Controls.TextBoxWithValueRef defaultTextValueRefTextBox;
    }
}
