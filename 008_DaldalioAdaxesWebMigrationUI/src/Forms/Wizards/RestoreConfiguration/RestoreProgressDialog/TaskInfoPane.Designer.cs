#region

using Daldalio.Adaxes.Web.Migration.UI.Properties;
using Daldalio.Adaxes.Web.Migration.UI.Resources;

#endregion

namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
	partial class TaskInfoPane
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskInfoPane));
            this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.statePanel = new System.Windows.Forms.Panel();
            this.elapsedLabel = new System.Windows.Forms.Label();
            this.stateLabel = new System.Windows.Forms.Label();
            this.imagePanel = new System.Windows.Forms.Panel();
            this.stateImage = new System.Windows.Forms.PictureBox();
            this.textPanel = new System.Windows.Forms.Panel();
            this.text2Label = new System.Windows.Forms.Label();
            this.text1Label = new System.Windows.Forms.Label();
            this.error1Panel = new System.Windows.Forms.Panel();
            this.error1Label = new System.Windows.Forms.Label();
            this.bottomLinePanel = new System.Windows.Forms.Panel();
            this.bottomPaddingPanel = new System.Windows.Forms.Panel();
            this.layoutPanel.SuspendLayout();
            this.statePanel.SuspendLayout();
            this.imagePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stateImage)).BeginInit();
            this.textPanel.SuspendLayout();
            this.error1Panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // layoutPanel
            // 
            this.layoutPanel.AutoSize = true;
            this.layoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.layoutPanel.BackColor = System.Drawing.SystemColors.Window;
            this.layoutPanel.ColumnCount = 3;
            this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 19F));
            this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 167F));
            this.layoutPanel.Controls.Add(this.statePanel, 2, 0);
            this.layoutPanel.Controls.Add(this.imagePanel, 1, 0);
            this.layoutPanel.Controls.Add(this.textPanel, 0, 0);
            this.layoutPanel.Controls.Add(this.error1Panel, 0, 1);
            this.layoutPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.layoutPanel.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.layoutPanel.Location = new System.Drawing.Point(2, 4);
            this.layoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.layoutPanel.Name = "layoutPanel";
            this.layoutPanel.RowCount = 2;
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.Size = new System.Drawing.Size(418, 94);
            this.layoutPanel.TabIndex = 0;
            // 
            // statePanel
            // 
            this.statePanel.AutoSize = true;
            this.statePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.statePanel.Controls.Add(this.elapsedLabel);
            this.statePanel.Controls.Add(this.stateLabel);
            this.statePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.statePanel.Location = new System.Drawing.Point(251, 0);
            this.statePanel.Margin = new System.Windows.Forms.Padding(0);
            this.statePanel.Name = "statePanel";
            this.statePanel.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.statePanel.Size = new System.Drawing.Size(167, 39);
            this.statePanel.TabIndex = 0;
            // 
            // elapsedLabel
            // 
            this.elapsedLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.elapsedLabel.ForeColor = System.Drawing.SystemColors.GrayText;
            this.elapsedLabel.Location = new System.Drawing.Point(0, 23);
            this.elapsedLabel.Margin = new System.Windows.Forms.Padding(0);
            this.elapsedLabel.Name = "elapsedLabel";
            this.elapsedLabel.Size = new System.Drawing.Size(167, 16);
            this.elapsedLabel.TabIndex = 3;
            this.elapsedLabel.Text = "Elapsed time: 00:10:09";
            // 
            // stateLabel
            // 
            this.stateLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.stateLabel.Location = new System.Drawing.Point(0, 2);
            this.stateLabel.Margin = new System.Windows.Forms.Padding(0);
            this.stateLabel.Name = "stateLabel";
            this.stateLabel.Size = new System.Drawing.Size(167, 21);
            this.stateLabel.TabIndex = 1;
            this.stateLabel.Text = "In Progress";
            // 
            // imagePanel
            // 
            this.imagePanel.AutoSize = true;
            this.imagePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.imagePanel.Controls.Add(this.stateImage);
            this.imagePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.imagePanel.Location = new System.Drawing.Point(232, 0);
            this.imagePanel.Margin = new System.Windows.Forms.Padding(0);
            this.imagePanel.MinimumSize = new System.Drawing.Size(0, 22);
            this.imagePanel.Name = "imagePanel";
            this.imagePanel.Size = new System.Drawing.Size(19, 22);
            this.imagePanel.TabIndex = 1;
            // 
            // stateImage
            // 
            this.stateImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.stateImage.Image = global::Daldalio.Adaxes.Web.Migration.UI.Properties.Resources.InProgress16;
            this.stateImage.Location = new System.Drawing.Point(0, 0);
            this.stateImage.Margin = new System.Windows.Forms.Padding(0);
            this.stateImage.MaximumSize = new System.Drawing.Size(40, 40);
            this.stateImage.Name = "stateImage";
            this.stateImage.Size = new System.Drawing.Size(18, 18);
            this.stateImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.stateImage.TabIndex = 0;
            this.stateImage.TabStop = false;
            // 
            // textPanel
            // 
            this.textPanel.AutoSize = true;
            this.textPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.textPanel.Controls.Add(this.text2Label);
            this.textPanel.Controls.Add(this.text1Label);
            this.textPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textPanel.Location = new System.Drawing.Point(0, 0);
            this.textPanel.Margin = new System.Windows.Forms.Padding(0);
            this.textPanel.Name = "textPanel";
            this.textPanel.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.textPanel.Size = new System.Drawing.Size(232, 58);
            this.textPanel.TabIndex = 2;
            // 
            // text2Label
            // 
            this.text2Label.Dock = System.Windows.Forms.DockStyle.Top;
            this.text2Label.ForeColor = System.Drawing.SystemColors.GrayText;
            this.text2Label.Location = new System.Drawing.Point(0, 22);
            this.text2Label.Margin = new System.Windows.Forms.Padding(0);
            this.text2Label.Name = "text2Label";
            this.text2Label.Size = new System.Drawing.Size(232, 18);
            this.text2Label.TabIndex = 5;
            this.text2Label.Text = "Restore from: Self Service";
            this.text2Label.UseMnemonic = false;
            // 
            // text1Label
            // 
            this.text1Label.Dock = System.Windows.Forms.DockStyle.Top;
            this.text1Label.Location = new System.Drawing.Point(0, 2);
            this.text1Label.Margin = new System.Windows.Forms.Padding(0);
            this.text1Label.Name = "text1Label";
            this.text1Label.Size = new System.Drawing.Size(232, 20);
            this.text1Label.TabIndex = 4;
            this.text1Label.Text = "Self Service";
            this.text1Label.UseMnemonic = false;
            // 
            // error1Panel
            // 
            this.error1Panel.AutoSize = true;
            this.error1Panel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.layoutPanel.SetColumnSpan(this.error1Panel, 3);
            this.error1Panel.Controls.Add(this.error1Label);
            this.error1Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.error1Panel.Location = new System.Drawing.Point(0, 58);
            this.error1Panel.Margin = new System.Windows.Forms.Padding(0);
            this.error1Panel.MinimumSize = new System.Drawing.Size(10, 0);
            this.error1Panel.Name = "error1Panel";
            this.error1Panel.Size = new System.Drawing.Size(418, 36);
            this.error1Panel.TabIndex = 3;
            this.error1Panel.ClientSizeChanged += new System.EventHandler(this.error1Panel_ClientSizeChanged);
            // 
            // error1Label
            // 
            this.error1Label.AutoSize = true;
            this.error1Label.Dock = System.Windows.Forms.DockStyle.Top;
            this.error1Label.ForeColor = System.Drawing.Color.Red;
            this.error1Label.Location = new System.Drawing.Point(0, 0);
            this.error1Label.Margin = new System.Windows.Forms.Padding(0);
            this.error1Label.Name = "error1Label";
            this.error1Label.Padding = new System.Windows.Forms.Padding(0, 1, 0, 9);
            this.error1Label.Size = new System.Drawing.Size(564, 36);
            this.error1Label.TabIndex = 3;
            this.error1Label.Text = resources.GetString("error1Label.Text");
            this.error1Label.Visible = false;
            // 
            // bottomLinePanel
            // 
            this.bottomLinePanel.BackColor = System.Drawing.SystemColors.Control;
            this.bottomLinePanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomLinePanel.Location = new System.Drawing.Point(2, 102);
            this.bottomLinePanel.Margin = new System.Windows.Forms.Padding(0);
            this.bottomLinePanel.Name = "bottomLinePanel";
            this.bottomLinePanel.Size = new System.Drawing.Size(418, 1);
            this.bottomLinePanel.TabIndex = 1;
            // 
            // bottomPaddingPanel
            // 
            this.bottomPaddingPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomPaddingPanel.Location = new System.Drawing.Point(2, 98);
            this.bottomPaddingPanel.Margin = new System.Windows.Forms.Padding(0);
            this.bottomPaddingPanel.Name = "bottomPaddingPanel";
            this.bottomPaddingPanel.Size = new System.Drawing.Size(418, 4);
            this.bottomPaddingPanel.TabIndex = 2;
            // 
            // TaskInfoPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.bottomPaddingPanel);
            this.Controls.Add(this.bottomLinePanel);
            this.Controls.Add(this.layoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MinimumSize = new System.Drawing.Size(420, 60);
            this.Name = "TaskInfoPane";
            this.Padding = new System.Windows.Forms.Padding(2, 4, 0, 0);
            this.Size = new System.Drawing.Size(420, 103);
            this.layoutPanel.ResumeLayout(false);
            this.layoutPanel.PerformLayout();
            this.statePanel.ResumeLayout(false);
            this.imagePanel.ResumeLayout(false);
            this.imagePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stateImage)).EndInit();
            this.textPanel.ResumeLayout(false);
            this.error1Panel.ResumeLayout(false);
            this.error1Panel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel layoutPanel;
        private System.Windows.Forms.Panel statePanel;
        private System.Windows.Forms.Panel imagePanel;
        private System.Windows.Forms.Panel textPanel;
        private System.Windows.Forms.PictureBox stateImage;
        private System.Windows.Forms.Label stateLabel;
        private System.Windows.Forms.Panel bottomLinePanel;
        private System.Windows.Forms.Label elapsedLabel;
        private System.Windows.Forms.Panel error1Panel;
        private System.Windows.Forms.Label error1Label;
        private System.Windows.Forms.Label text1Label;
        private System.Windows.Forms.Label text2Label;
        private System.Windows.Forms.Panel bottomPaddingPanel;
    }
}
