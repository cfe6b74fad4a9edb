namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration
{
    partial class FileNamePage
    {
        private System.ComponentModel.ComponentResourceManager resources;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.TextBox fileNameTextBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.Label pageTitle;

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
            this.components = new System.ComponentModel.Container();
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(FileNamePage));
            this.titleLabel = new System.Windows.Forms.Label();
            this.fileNameTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.pageTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Location = new System.Drawing.Point(39, 59);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(555, 13);
            this.titleLabel.TabIndex = 102;
            this.titleLabel.Text = resources.GetString("fileNameLabel.Text");
            // 
            // fileNameTextBox
            // 
            this.fileNameTextBox.Location = new System.Drawing.Point(41, 166);
            this.fileNameTextBox.Name = "fileNameTextBox";
            this.fileNameTextBox.Size = ((System.Drawing.Size)(resources.GetObject("fileNameTextBox.Size")));
            this.fileNameTextBox.TabIndex = 103;
            // 
            // browseButton
            // 
            this.browseButton.Location = ((System.Drawing.Point)(resources.GetObject("browseButton.Location")));
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = ((System.Drawing.Size)(resources.GetObject("browseButton.Size")));
            this.browseButton.TabIndex = 104;
            this.browseButton.Text = resources.GetString("browseButton.Text");
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // pageTitle
            // 
            this.pageTitle.AutoSize = true;
            this.pageTitle.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.pageTitle.ForeColor = System.Drawing.Color.SteelBlue;
            this.pageTitle.Location = new System.Drawing.Point(38, 26);
            this.pageTitle.Name = "pageTitle";
            this.pageTitle.Size = new System.Drawing.Size(88, 21);
            this.pageTitle.TabIndex = 101;
            this.pageTitle.Text = resources.GetString("pageTitle.Text");
            // 
            // FileNamePage
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(617, 350);
            this.Controls.Add(this.pageTitle);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.fileNameTextBox);
            this.Controls.Add(this.browseButton);
            this.Name = "FileNamePage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
