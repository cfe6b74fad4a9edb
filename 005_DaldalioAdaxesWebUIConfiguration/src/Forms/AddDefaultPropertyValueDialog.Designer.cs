namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
    partial class AddDefaultPropertyValueDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddDefaultPropertyValueDialog));
            propertyNameLabel = new System.Windows.Forms.Label();
            showAllPropertiesCheckBox = new System.Windows.Forms.CheckBox();
            addExtraButton = new System.Windows.Forms.Button();
            propertyValueLabel = new System.Windows.Forms.Label();
            separatorLabel = new System.Windows.Forms.Label();
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            propertyEditor = new Controls.PropertyEditors.Composite.CompositeLineEditor();
            propertyListView = new Controls.PropertyListView();
            SuspendLayout();
            //
            // propertyNameLabel
            //
            resources.ApplyResources(propertyNameLabel, "propertyNameLabel");
            propertyNameLabel.Name = "propertyNameLabel";
            //
            // showAllPropertiesCheckBox
            //
            resources.ApplyResources(showAllPropertiesCheckBox, "showAllPropertiesCheckBox");
            showAllPropertiesCheckBox.Name = "showAllPropertiesCheckBox";
            showAllPropertiesCheckBox.UseVisualStyleBackColor = true;
            showAllPropertiesCheckBox.Click += new System.EventHandler(showAllPropertiesCheckBox_Click);
            //
            // addExtraButton
            //
            resources.ApplyResources(addExtraButton, "addExtraButton");
            addExtraButton.Name = "addExtraButton";
            addExtraButton.UseVisualStyleBackColor = true;
            addExtraButton.Click += new System.EventHandler(addExtraButton_Click);
            //
            // propertyValueLabel
            //
            resources.ApplyResources(propertyValueLabel, "propertyValueLabel");
            propertyValueLabel.Name = "propertyValueLabel";
            //
            // separatorLabel
            //
            resources.ApplyResources(separatorLabel, "separatorLabel");
            separatorLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            separatorLabel.Name = "separatorLabel";
            //
            // okButton
            //
            resources.ApplyResources(okButton, "okButton");
            okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            okButton.Name = "okButton";
            okButton.Text = Resources.Strings.Ok;
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new System.EventHandler(okButton_Click);
            //
            // cancelButton
            //
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.Text = Resources.Strings.Cancel;
            cancelButton.UseVisualStyleBackColor = true;
            //
            // propertyEditor
            //
            resources.ApplyResources(propertyEditor, "propertyEditor");
            propertyEditor.Name = "propertyEditor";
            //
            // propertyListView
            //
            resources.ApplyResources(propertyListView, "propertyListView");
            propertyListView.MultiSelect = false;
            propertyListView.Name = "propertyListView";
            propertyListView.OwnerDraw = true;
            propertyListView.SortItems = false;
            propertyListView.UseCompatibleStateImageBehavior = false;
            propertyListView.SelectedIndexChanged += new System.EventHandler(propertyListView_SelectedIndexChanged);
            //
            // AddDefaultPropertyValueDialog
            //
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = cancelButton;
            Controls.Add(propertyEditor);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(separatorLabel);
            Controls.Add(propertyValueLabel);
            Controls.Add(addExtraButton);
            Controls.Add(showAllPropertiesCheckBox);
            Controls.Add(propertyListView);
            Controls.Add(propertyNameLabel);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AddDefaultPropertyValueDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += new System.EventHandler(AddDefaultPropertyValueDialog_Load);
            Shown += new System.EventHandler(AddDefaultPropertyValueDialog_Shown);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label propertyNameLabel;
        private Controls.PropertyListView propertyListView;
        private System.Windows.Forms.CheckBox showAllPropertiesCheckBox;
        private System.Windows.Forms.Label propertyValueLabel;
        private System.Windows.Forms.Button addExtraButton;
        private System.Windows.Forms.Label separatorLabel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private Controls.PropertyEditors.Composite.CompositeLineEditor propertyEditor;

    }
}
