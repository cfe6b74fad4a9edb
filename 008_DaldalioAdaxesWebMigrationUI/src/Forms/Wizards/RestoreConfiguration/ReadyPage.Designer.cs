namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration
{
    partial class ReadyPage
    {
        private System.ComponentModel.IContainer components;
        private System.ComponentModel.ComponentResourceManager resources;
        private System.Windows.Forms.Label pageTitle;
        private System.Windows.Forms.Label subtitle;
        private System.Windows.Forms.Label separationLine;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label infoLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(ReadyPage));
            this.pageTitle = new System.Windows.Forms.Label();
            this.subtitle = new System.Windows.Forms.Label();
            this.separationLine = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.infoLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pageTitle
            // 
            this.pageTitle.AutoSize = true;
            this.pageTitle.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.pageTitle.ForeColor = System.Drawing.Color.SteelBlue;
            this.pageTitle.Location = new System.Drawing.Point(38, 26);
            this.pageTitle.Name = "pageTitle";
            this.pageTitle.Size = new System.Drawing.Size(53, 21);
            this.pageTitle.TabIndex = 101;
            this.pageTitle.Text = resources.GetString("pageTitle.Text");
            // 
            // subtitle
            // 
            this.subtitle.AutoSize = true;
            this.subtitle.Location = new System.Drawing.Point(39, 59);
            this.subtitle.Name = "subtitle";
            this.subtitle.Size = new System.Drawing.Size(143, 13);
            this.subtitle.TabIndex = 102;
            this.subtitle.Text = resources.GetString("subtitle.Text");
            // 
            // separationLine
            // 
            this.separationLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.separationLine.Location = new System.Drawing.Point(42, 86);
            this.separationLine.Name = "separationLine";
            this.separationLine.Size = new System.Drawing.Size(543, 1);
            this.separationLine.TabIndex = 103;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Daldalio.Adaxes.Web.Migration.UI.Properties.Resources.Info;
            this.pictureBox1.Location = new System.Drawing.Point(42, 130);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(23, 23);
            this.pictureBox1.TabIndex = 104;
            this.pictureBox1.TabStop = false;
            // 
            // infoLabel
            // 
            this.infoLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.infoLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.infoLabel.Location = new System.Drawing.Point(67, 135);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(512, 280);
            this.infoLabel.TabIndex = 105;
            // 
            // ReadyPage
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(608, 385);
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.separationLine);
            this.Controls.Add(this.subtitle);
            this.Controls.Add(this.pageTitle);
            this.Name = "ReadyPage";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
