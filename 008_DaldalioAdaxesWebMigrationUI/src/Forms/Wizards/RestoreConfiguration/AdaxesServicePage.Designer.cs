namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration
{
    internal partial class AdaxesServicePage
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label topLabel;
        private System.Windows.Forms.Label AdaxesServiceLabel;
        private System.Windows.Forms.ComboBox serviceComboBox;
        private System.Windows.Forms.Label AccountLabel;
        private System.Windows.Forms.Label adminRightsLabel;
        private System.Windows.Forms.RadioButton currentUserRadio;
        private System.Windows.Forms.RadioButton specifiedAccountRadio;
        private System.Windows.Forms.GroupBox specifiedAccountGroup;
        private System.Windows.Forms.TextBox passwordEdit;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.Label labelAccountNameExample;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.TextBox accountNameEdit;
        private System.Windows.Forms.Label accountNameLabel;
        private System.Windows.Forms.Label pageTitle;
        private System.Windows.Forms.PictureBox infoImage;
        private System.Windows.Forms.Label lineInfoDivider;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdaxesServicePage));
            this.topLabel = new System.Windows.Forms.Label();
            this.AdaxesServiceLabel = new System.Windows.Forms.Label();
            this.serviceComboBox = new System.Windows.Forms.ComboBox();
            this.AccountLabel = new System.Windows.Forms.Label();
            this.adminRightsLabel = new System.Windows.Forms.Label();
            this.currentUserRadio = new System.Windows.Forms.RadioButton();
            this.specifiedAccountRadio = new System.Windows.Forms.RadioButton();
            this.specifiedAccountGroup = new System.Windows.Forms.GroupBox();
            this.passwordEdit = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.labelAccountNameExample = new System.Windows.Forms.Label();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.accountNameEdit = new System.Windows.Forms.TextBox();
            this.accountNameLabel = new System.Windows.Forms.Label();
            this.pageTitle = new System.Windows.Forms.Label();
            this.infoImage = new System.Windows.Forms.PictureBox();
            this.lineInfoDivider = new System.Windows.Forms.Label();
            this.specifiedAccountGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.infoImage)).BeginInit();
            this.SuspendLayout();
            // 
            // topLabel
            // 
            this.topLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.topLabel.Location = new System.Drawing.Point(39, 59);
            this.topLabel.Name = "topLabel";
            this.topLabel.Size = new System.Drawing.Size(555, 96);
            this.topLabel.TabIndex = 102;
            this.topLabel.Text = resources.GetString("topLabel.Text");
            // 
            // AdaxesServiceLabel
            // 
            this.AdaxesServiceLabel.AutoSize = true;
            this.AdaxesServiceLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.AdaxesServiceLabel.Location = new System.Drawing.Point(40, 157);
            this.AdaxesServiceLabel.Name = "AdaxesServiceLabel";
            this.AdaxesServiceLabel.Size = new System.Drawing.Size(82, 13);
            this.AdaxesServiceLabel.TabIndex = 103;
            this.AdaxesServiceLabel.Text = resources.GetString("AdaxesServiceLabel.Text");
            // 
            // serviceComboBox
            // 
            this.serviceComboBox.FormattingEnabled = true;
            this.serviceComboBox.Location = new System.Drawing.Point(43, 174);
            this.serviceComboBox.Name = "serviceComboBox";
            this.serviceComboBox.Size = new System.Drawing.Size(542, 21);
            this.serviceComboBox.Sorted = true;
            this.serviceComboBox.TabIndex = 104;
            // 
            // AccountLabel
            // 
            this.AccountLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.AccountLabel.Location = new System.Drawing.Point(40, 232);
            this.AccountLabel.Name = "AccountLabel";
            this.AccountLabel.Size = new System.Drawing.Size(210, 23);
            this.AccountLabel.TabIndex = 105;
            this.AccountLabel.Text = resources.GetString("AccountLabel.Text");
            // 
            // adminRightsLabel
            // 
            this.adminRightsLabel.AutoSize = true;
            this.adminRightsLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.adminRightsLabel.Location = new System.Drawing.Point(307, 232);
            this.adminRightsLabel.Name = "adminRightsLabel";
            this.adminRightsLabel.Size = new System.Drawing.Size(174, 13);
            this.adminRightsLabel.TabIndex = 106;
            this.adminRightsLabel.Text = resources.GetString("adminRightsLabel.Text");
            // 
            // currentUserRadio
            // 
            this.currentUserRadio.AutoSize = true;
            this.currentUserRadio.Checked = true;
            this.currentUserRadio.Location = new System.Drawing.Point(59, 258);
            this.currentUserRadio.Name = "currentUserRadio";
            this.currentUserRadio.Size = new System.Drawing.Size(139, 17);
            this.currentUserRadio.TabIndex = 108;
            this.currentUserRadio.TabStop = true;
            this.currentUserRadio.Text = resources.GetString("currentUserRadio.Text");
            this.currentUserRadio.UseVisualStyleBackColor = true;
            this.currentUserRadio.CheckedChanged += new System.EventHandler(this.currentUserRadio_CheckedChanged);
            // 
            // specifiedAccountRadio
            // 
            this.specifiedAccountRadio.AutoSize = true;
            this.specifiedAccountRadio.Location = new System.Drawing.Point(59, 282);
            this.specifiedAccountRadio.Name = "specifiedAccountRadio";
            this.specifiedAccountRadio.Size = new System.Drawing.Size(111, 17);
            this.specifiedAccountRadio.TabIndex = 109;
            this.specifiedAccountRadio.TabStop = true;
            this.specifiedAccountRadio.Text = resources.GetString("specifiedAccountRadio.Text");
            this.specifiedAccountRadio.UseVisualStyleBackColor = true;
            this.specifiedAccountRadio.CheckedChanged += new System.EventHandler(this.specifiedAccountRadio_CheckedChanged);
            // 
            // specifiedAccountGroup
            // 
            this.specifiedAccountGroup.BackColor = System.Drawing.Color.White;
            this.specifiedAccountGroup.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.specifiedAccountGroup.Controls.Add(this.passwordEdit);
            this.specifiedAccountGroup.Controls.Add(this.passwordLabel);
            this.specifiedAccountGroup.Controls.Add(this.labelAccountNameExample);
            this.specifiedAccountGroup.Controls.Add(this.buttonBrowse);
            this.specifiedAccountGroup.Controls.Add(this.accountNameEdit);
            this.specifiedAccountGroup.Controls.Add(this.accountNameLabel);
            this.specifiedAccountGroup.Location = new System.Drawing.Point(43, 284);
            this.specifiedAccountGroup.Name = "specifiedAccountGroup";
            this.specifiedAccountGroup.Size = new System.Drawing.Size(542, 119);
            this.specifiedAccountGroup.TabIndex = 110;
            this.specifiedAccountGroup.TabStop = false;
            // 
            // passwordEdit
            // 
            this.passwordEdit.Location = new System.Drawing.Point(92, 76);
            this.passwordEdit.Name = "passwordEdit";
            this.passwordEdit.Size = new System.Drawing.Size(210, 20);
            this.passwordEdit.TabIndex = 116;
            this.passwordEdit.UseSystemPasswordChar = true;
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(31, 80);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(56, 13);
            this.passwordLabel.TabIndex = 115;
            this.passwordLabel.Text = resources.GetString("passwordLabel.Text");
            // 
            // labelAccountNameExample
            // 
            this.labelAccountNameExample.AutoSize = true;
            this.labelAccountNameExample.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelAccountNameExample.Location = new System.Drawing.Point(89, 51);
            this.labelAccountNameExample.Name = "labelAccountNameExample";
            this.labelAccountNameExample.Size = new System.Drawing.Size(215, 13);
            this.labelAccountNameExample.TabIndex = 114;
            this.labelAccountNameExample.Text = resources.GetString("labelAccountNameExample.Text");
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = ((System.Drawing.Point)(resources.GetObject("buttonBrowse.Location")));
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = ((System.Drawing.Size)(resources.GetObject("buttonBrowse.Size")));
            this.buttonBrowse.TabIndex = 113;
            this.buttonBrowse.Text = resources.GetString("buttonBrowse.Text");
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // accountNameEdit
            // 
            this.accountNameEdit.Location = new System.Drawing.Point(92, 28);
            this.accountNameEdit.Name = "accountNameEdit";
            this.accountNameEdit.Size = ((System.Drawing.Size)(resources.GetObject("accountNameEdit.Size")));
            this.accountNameEdit.TabIndex = 112;
            // 
            // accountNameLabel
            // 
            this.accountNameLabel.AutoSize = true;
            this.accountNameLabel.Location = new System.Drawing.Point(31, 31);
            this.accountNameLabel.Name = "accountNameLabel";
            this.accountNameLabel.Size = new System.Drawing.Size(50, 13);
            this.accountNameLabel.TabIndex = 111;
            this.accountNameLabel.Text = resources.GetString("accountNameLabel.Text");
            // 
            // pageTitle
            // 
            this.pageTitle.AutoSize = true;
            this.pageTitle.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.pageTitle.ForeColor = System.Drawing.Color.SteelBlue;
            this.pageTitle.Location = new System.Drawing.Point(38, 26);
            this.pageTitle.Name = "pageTitle";
            this.pageTitle.Size = new System.Drawing.Size(113, 21);
            this.pageTitle.TabIndex = 101;
            this.pageTitle.Text = resources.GetString("pageTitle.Text");
            // 
            // infoImage
            // 
            this.infoImage.Image = global::Daldalio.Adaxes.Web.Migration.UI.Properties.Resources.Info;
            this.infoImage.InitialImage = null;
            this.infoImage.Location = new System.Drawing.Point(281, 226);
            this.infoImage.Name = "infoImage";
            this.infoImage.Size = new System.Drawing.Size(23, 24);
            this.infoImage.TabIndex = 111;
            this.infoImage.TabStop = false;
            // 
            // lineInfoDivider
            // 
            this.lineInfoDivider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lineInfoDivider.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lineInfoDivider.Location = new System.Drawing.Point(271, 213);
            this.lineInfoDivider.Name = "lineInfoDivider";
            this.lineInfoDivider.Size = new System.Drawing.Size(1, 49);
            this.lineInfoDivider.TabIndex = 106;
            // 
            // AdaxesServicePage
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(625, 424);
            this.Controls.Add(this.lineInfoDivider);
            this.Controls.Add(this.infoImage);
            this.Controls.Add(this.pageTitle);
            this.Controls.Add(this.specifiedAccountRadio);
            this.Controls.Add(this.currentUserRadio);
            this.Controls.Add(this.specifiedAccountGroup);
            this.Controls.Add(this.adminRightsLabel);
            this.Controls.Add(this.AccountLabel);
            this.Controls.Add(this.serviceComboBox);
            this.Controls.Add(this.AdaxesServiceLabel);
            this.Controls.Add(this.topLabel);
            this.Name = "AdaxesServicePage";
            this.Text = "Adaxes Service";
            this.specifiedAccountGroup.ResumeLayout(false);
            this.specifiedAccountGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.infoImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
