using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs
{
    internal partial class AddSectionFieldDialog
    {
        private IContainer components;
        private Label titleLabel;
        private RadioButton propertyRadioButton;
        private PropertyListView propertyListView;
        private CheckBox showAllPropertiesCheckBox;
        private BaseSplitButtonControl splitButtonControl;

        private RadioButton otherRadioButton;
        private ListView otherListView;

        private Button okButton;
        private Button cancelButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddSectionFieldDialog));
            this.titleLabel = new System.Windows.Forms.Label();
            this.propertyRadioButton = new System.Windows.Forms.RadioButton();
            this.propertyListView = new Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyListView();
            this.showAllPropertiesCheckBox = new System.Windows.Forms.CheckBox();
            this.splitButtonControl = new Daldalio.Adaxes.Web.UI.Configuration.Controls.Base.BaseSplitButtonControl();
            this.otherRadioButton = new System.Windows.Forms.RadioButton();
            this.otherListView = new System.Windows.Forms.ListView();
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
            // propertyRadioButton
            // 
            this.propertyRadioButton.AutoSize = true;
            this.propertyRadioButton.Font = new System.Drawing.Font(this.propertyRadioButton.Font, System.Drawing.FontStyle.Bold);
            this.propertyRadioButton.Location = new System.Drawing.Point(26, 32);
            this.propertyRadioButton.Name = "propertyRadioButton";
            this.propertyRadioButton.Size = new System.Drawing.Size(85, 17);
            this.propertyRadioButton.TabIndex = 1;
            this.propertyRadioButton.TabStop = true;
            this.propertyRadioButton.Text = resources.GetString("propertyRadioButton.Text");
            this.propertyRadioButton.UseVisualStyleBackColor = true;
            this.propertyRadioButton.Click += new System.EventHandler(this.UpdateControlsEvent);
            // 
            // propertyListView
            // 
            this.propertyListView.Location = new System.Drawing.Point(42, 52);
            this.propertyListView.Name = "propertyListView";
            this.propertyListView.Size = new System.Drawing.Size(464, 200);
            this.propertyListView.MultiSelect = true;
            this.propertyListView.TabIndex = 2;
            this.propertyListView.UseCompatibleStateImageBehavior = false;
            this.propertyListView.ItemActivate += new EventHandler(this.OkButtonClick);
            this.propertyListView.SelectedIndexChanged += new System.EventHandler(this.UpdateControlsEvent);
            // 
            // showAllPropertiesCheckBox
            // 
            this.showAllPropertiesCheckBox.AutoSize = true;
            this.showAllPropertiesCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("showAllPropertiesCheckBox.Location")));
            this.showAllPropertiesCheckBox.Name = "showAllPropertiesCheckBox";
            this.showAllPropertiesCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("showAllPropertiesCheckBox.Size")));
            this.showAllPropertiesCheckBox.TabIndex = 3;
            this.showAllPropertiesCheckBox.Text = resources.GetString("showAllPropertiesCheckBox.Text");
            this.showAllPropertiesCheckBox.UseVisualStyleBackColor = true;
            this.showAllPropertiesCheckBox.Click += new System.EventHandler(this.ShowAllPropertiesCheckBoxClick);
            // 
            // splitButtonControl
            // 
            this.splitButtonControl.Location = ((System.Drawing.Point)(resources.GetObject("splitButtonControl.Location")));
            this.splitButtonControl.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.splitButtonControl.Name = "splitButtonControl";
            this.splitButtonControl.Size = ((System.Drawing.Size)(resources.GetObject("splitButtonControl.Size")));
            this.splitButtonControl.TabIndex = 4;
            // 
            // otherRadioButton
            // 
            this.otherRadioButton.AutoSize = true;
            this.otherRadioButton.Font = new System.Drawing.Font(this.propertyRadioButton.Font, System.Drawing.FontStyle.Bold);
            this.otherRadioButton.Location = new System.Drawing.Point(26, 268);
            this.otherRadioButton.Name = "otherRadioButton";
            this.otherRadioButton.Size = new System.Drawing.Size(85, 17);
            this.otherRadioButton.TabIndex = 5;
            this.otherRadioButton.TabStop = true;
            this.otherRadioButton.Text = resources.GetString("otherRadioButton.Text");
            this.otherRadioButton.UseVisualStyleBackColor = true;
            this.otherRadioButton.Click += new System.EventHandler(this.UpdateControlsEvent);
            // 
            // otherListView
            // 
            this.otherListView.HeaderStyle = ColumnHeaderStyle.None;
            this.otherListView.Location = new System.Drawing.Point(42, 286);
            this.otherListView.MultiSelect = true;
            this.otherListView.Name = "otherListView";
            this.otherListView.Size = new System.Drawing.Size(464, 51);
            this.otherListView.TabIndex = 6;
            this.otherListView.View = View.Details;
            this.otherListView.UseCompatibleStateImageBehavior = false;
            this.otherListView.ItemActivate += new EventHandler(this.OkButtonClick);
            this.otherListView.SelectedIndexChanged += new System.EventHandler(this.UpdateControlsEvent);
            this.otherListView.Columns.Add("", -2);
            // 
            // okButton
            // 
            this.okButton.Location = ((System.Drawing.Point)(resources.GetObject("okButton.Location")));
            this.okButton.Name = "okButton";
            this.okButton.Size = ((System.Drawing.Size)(resources.GetObject("okButton.Size")));
            this.okButton.TabIndex = 7;
            this.okButton.Text = Strings.Ok;
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButtonClick);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = ((System.Drawing.Point)(resources.GetObject("cancelButton.Location")));
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = ((System.Drawing.Size)(resources.GetObject("cancelButton.Size")));
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = Strings.Cancel;
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // AddSectionFieldDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(517, 386);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.otherListView);
            this.Controls.Add(this.otherRadioButton);
            this.Controls.Add(this.splitButtonControl);
            this.Controls.Add(this.showAllPropertiesCheckBox);
            this.Controls.Add(this.propertyListView);
            this.Controls.Add(this.propertyRadioButton);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddSectionFieldDialog";
            this.Text = resources.GetString("caption.Text");
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.AddSectionFieldDialogLoad);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
