namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
    partial class AddPropertyDialog
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddPropertyDialog));
            this.titleLabel = new System.Windows.Forms.Label();
            this.propertyListView = new Controls.PropertyListView();
            this.showAllPropertiesCheckBox = new System.Windows.Forms.CheckBox();
            this.addExtraButton = new System.Windows.Forms.Button();
            this.separatorLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // propertyNameLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Location = new System.Drawing.Point(9, 11);
            this.titleLabel.Name = "propertyNameLabel";
            this.titleLabel.Size = new System.Drawing.Size(35, 13);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = resources.GetString("titleLabel.Text");
            // 
            // propertyListView
            // 
            this.propertyListView.Location = new System.Drawing.Point(11, 29);
            this.propertyListView.Name = "propertyListView";
            this.propertyListView.Size = new System.Drawing.Size(464, 200);
            this.propertyListView.MultiSelect = false;
            this.propertyListView.TabIndex = 2;
            this.propertyListView.UseCompatibleStateImageBehavior = false;
            this.propertyListView.ItemActivate += new System.EventHandler(this.okButton_Click);
            this.propertyListView.SelectedIndexChanged += new System.EventHandler(this.updateControlsEvent);
            // 
            // showAllPropertiesCheckBox
            // 
            this.showAllPropertiesCheckBox.AutoSize = true;
            this.showAllPropertiesCheckBox.Location = new System.Drawing.Point(11, 232);
            this.showAllPropertiesCheckBox.Name = "showAllPropertiesCheckBox";
            this.showAllPropertiesCheckBox.Size = new System.Drawing.Size(80, 17);
            this.showAllPropertiesCheckBox.TabIndex = 3;
            this.showAllPropertiesCheckBox.Text = resources.GetString("showAllPropertiesCheckBox.Text");
            this.showAllPropertiesCheckBox.UseVisualStyleBackColor = true;
            this.showAllPropertiesCheckBox.Click += new System.EventHandler(this.showAllPropertiesCheckBox_Click);
            // 
            // addExtraButton
            // 
            this.addExtraButton.Location = ((System.Drawing.Point)(resources.GetObject("addExtraButton.Location")));
            this.addExtraButton.Name = "addExtraButton";
            this.addExtraButton.Size = ((System.Drawing.Size)(resources.GetObject("addExtraButton.Size")));
            this.addExtraButton.TabIndex = 4;
            this.addExtraButton.Text = resources.GetString("addExtraButton.Text");
            this.addExtraButton.UseVisualStyleBackColor = true;
            this.addExtraButton.Click += new System.EventHandler(this.addExtraButton_Click);
            // 
            // separatorLabel
            // 
            this.separatorLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.separatorLabel.Location = new System.Drawing.Point(1, 264);
            this.separatorLabel.Name = "separatorLabel";
            this.separatorLabel.Size = new System.Drawing.Size(484, 2);
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(165, 274);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 7;
            this.okButton.Text = Resources.Strings.Ok;
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(247, 274);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = Resources.Strings.Cancel;
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // AddSectionFieldDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(486, 307);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.separatorLabel);
            this.Controls.Add(this.addExtraButton);
            this.Controls.Add(this.showAllPropertiesCheckBox);
            this.Controls.Add(this.propertyListView);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddSectionFieldDialog";
            this.Text = resources.GetString("caption.Text");
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.addPropertyDialog_Load);
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label titleLabel;
        private Controls.PropertyListView propertyListView;
        private System.Windows.Forms.CheckBox showAllPropertiesCheckBox;
        private System.Windows.Forms.Button addExtraButton;
        private System.Windows.Forms.Label separatorLabel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
