namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
    partial class ProgressDialog
    {
        private System.ComponentModel.ComponentResourceManager resources;
        private System.ComponentModel.IContainer components;
        private ProgressPane view;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressDialog));
            this.view = new ProgressPane();
            this.SuspendLayout();
            // 
            // view
            // 
            this.view.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.view.AutoScroll = true;
            this.view.Location = new System.Drawing.Point(27, 3);
            this.view.Margin = new System.Windows.Forms.Padding(3, 33, 12, 33);
            this.view.Name = "view";
            this.view.Size = new System.Drawing.Size(530, 370);
            this.view.TabIndex = 2;
            // 
            // ProgressDialog
            // 
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.Dialog;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.ClientSize = new System.Drawing.Size(584, 382);
            this.Controls.Add(this.view);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 420);
            this.Name = "ProgressDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = resources.GetString("progressDialog.Text");
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProgressReportForm_FormClosing);
            this.Shown += new System.EventHandler(this.ProgressReportForm_Shown);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
