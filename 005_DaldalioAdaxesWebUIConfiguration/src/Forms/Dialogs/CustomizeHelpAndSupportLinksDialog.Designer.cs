using System.ComponentModel;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs
{
    partial class CustomizeHelpAndSupportLinksDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomizeHelpAndSupportLinksDialog));
            this.panel1         = new System.Windows.Forms.Panel();
            this.DescriptionPicture        = new System.Windows.Forms.PictureBox();
            this.descriptionLabel    = new System.Windows.Forms.Label();
            this.line               = new System.Windows.Forms.Label();

            this.resetToDefaultsButton      = new System.Windows.Forms.Button();

            this.panel2 = new System.Windows.Forms.Panel();

            this.supportLinkGroupBox = new System.Windows.Forms.GroupBox();
            this.applyToAllSupportLinkButton = new System.Windows.Forms.Button();
            this.supportLinkPanel = new System.Windows.Forms.Panel();
            this.supportLinkTargetBlankCheck = new System.Windows.Forms.CheckBox();
            this.supportLinkAltTextBox = new System.Windows.Forms.TextBox();
            this.supportLinkAltLabel = new System.Windows.Forms.Label();
            this.supportLinkUrlTextBox = new System.Windows.Forms.TextBox();
            this.supportLinkUrlLabel = new System.Windows.Forms.Label();
            this.supportLinkTextTextBox = new System.Windows.Forms.TextBox();
            this.supportLinkTextLabel = new System.Windows.Forms.Label();
            this.supportLinkCheck = new System.Windows.Forms.CheckBox();

            this.gap1Panel           = new System.Windows.Forms.Panel();

            this.helpLinkGroupBox = new System.Windows.Forms.GroupBox();
            this.applyToAllHelpLinkButton = new System.Windows.Forms.Button();
            this.helpLinkPanel = new System.Windows.Forms.Panel();
            this.helpLinkTargetBlankCheck = new System.Windows.Forms.CheckBox();
            this.helpLinkAltTextBox = new System.Windows.Forms.TextBox();
            this.helpLinkAltLabel = new System.Windows.Forms.Label();
            this.helpLinkUrlTextBox = new System.Windows.Forms.TextBox();
            this.helpLinkUrlLabel = new System.Windows.Forms.Label();
            this.helpLinkTextTextBox = new System.Windows.Forms.TextBox();
            this.helpLinkText = new System.Windows.Forms.Label();
            this.helpLinkCheck = new System.Windows.Forms.CheckBox();

            this.buttonsOkCancelApplyControl1 = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ButtonsOkCancelApplyControl();

            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DescriptionPicture)).BeginInit();
            this.panel2.SuspendLayout();
            this.supportLinkGroupBox.SuspendLayout();
            this.supportLinkPanel.SuspendLayout();
            this.helpLinkGroupBox.SuspendLayout();
            this.helpLinkPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.DescriptionPicture);
            this.panel1.Controls.Add(this.descriptionLabel);
            this.panel1.Controls.Add(this.line);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            //
            // DescriptionPicture
            //
            this.DescriptionPicture.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.DescriptionPicture, "DescriptionPicture");
            this.DescriptionPicture.Image = global::Daldalio.Adaxes.Web.UI.Configuration.Properties.Resources.HelpAndSupportLinksDescription;
            this.DescriptionPicture.Name = "DescriptionPicture";
            this.DescriptionPicture.TabStop = false;
            //
            // descriptionLabel
            //
            resources.ApplyResources(this.descriptionLabel, "descriptionLabel");
            this.descriptionLabel.Name = "descriptionLabel";
            //
            // line
            //
            this.line.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.line, "line");
            this.line.Name = "line";


            //
            // resetToDefaultsButton
            //
            resources.ApplyResources(this.resetToDefaultsButton, "resetToDefaultsButton");
            this.resetToDefaultsButton.Name = "resetToDefaultsButton";
            this.resetToDefaultsButton.UseVisualStyleBackColor = true;
            this.resetToDefaultsButton.Click += new System.EventHandler(this.ResetToDefaultsButtonClick);

            //
            // panel2
            //
            this.panel2.Controls.Add(this.supportLinkGroupBox);
            this.panel2.Controls.Add(this.gap1Panel);
            this.panel2.Controls.Add(this.helpLinkGroupBox);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";

            //
            // supportLinkGroupBox
            //
            this.supportLinkGroupBox.Controls.Add(this.applyToAllSupportLinkButton);
            this.supportLinkGroupBox.Controls.Add(this.supportLinkPanel);
            this.supportLinkGroupBox.Controls.Add(this.supportLinkCheck);
            resources.ApplyResources(this.supportLinkGroupBox, "supportLinkGroupBox");
            this.supportLinkGroupBox.Name = "supportLinkGroupBox";
            this.supportLinkGroupBox.TabStop = false;
            //
            // applyToAllSupportLinkButton
            //
            resources.ApplyResources(this.applyToAllSupportLinkButton, "applyToAllSupportLinkButton");
            this.applyToAllSupportLinkButton.Name = "applyToAllSupportLinkButton";
            this.applyToAllSupportLinkButton.UseVisualStyleBackColor = true;
            this.applyToAllSupportLinkButton.Click += new System.EventHandler(this.SupportLinkApplyToAllButtonClick);
            //
            // supportLinkPanel
            //
            this.supportLinkPanel.Controls.Add(this.supportLinkTargetBlankCheck);
            this.supportLinkPanel.Controls.Add(this.supportLinkAltTextBox);
            this.supportLinkPanel.Controls.Add(this.supportLinkAltLabel);
            this.supportLinkPanel.Controls.Add(this.supportLinkUrlTextBox);
            this.supportLinkPanel.Controls.Add(this.supportLinkUrlLabel);
            this.supportLinkPanel.Controls.Add(this.supportLinkTextTextBox);
            this.supportLinkPanel.Controls.Add(this.supportLinkTextLabel);
            resources.ApplyResources(this.supportLinkPanel, "supportLinkPanel");
            this.supportLinkPanel.Name = "supportLinkPanel";
            //
            // supportLinkTargetBlankCheck
            //
            resources.ApplyResources(this.supportLinkTargetBlankCheck, "supportLinkTargetBlankCheck");
            this.supportLinkTargetBlankCheck.Name = "supportLinkTargetBlankCheck";
            this.supportLinkTargetBlankCheck.UseVisualStyleBackColor = true;
            //
            // supportLinkAltTextBox
            //
            resources.ApplyResources(this.supportLinkAltTextBox, "supportLinkAltTextBox");
            this.supportLinkAltTextBox.Name = "supportLinkAltTextBox";
            //
            // supportLinkAltLabel
            //
            resources.ApplyResources(this.supportLinkAltLabel, "supportLinkAltLabel");
            this.supportLinkAltLabel.Name = "supportLinkAltLabel";
            //
            // supportLinkUrlTextBox
            //
            resources.ApplyResources(this.supportLinkUrlTextBox, "supportLinkUrlTextBox");
            this.supportLinkUrlTextBox.Name = "supportLinkUrlTextBox";
            //
            // supportLinkUrlLabel
            //
            resources.ApplyResources(this.supportLinkUrlLabel, "supportLinkUrlLabel");
            this.supportLinkUrlLabel.Name = "supportLinkUrlLabel";
            //
            // supportLinkTextTextBox
            //
            resources.ApplyResources(this.supportLinkTextTextBox, "supportLinkTextTextBox");
            this.supportLinkTextTextBox.Name = "supportLinkTextTextBox";
            //
            // supportLinkTextLabel
            //
            resources.ApplyResources(this.supportLinkTextLabel, "supportLinkTextLabel");
            this.supportLinkTextLabel.Name = "supportLinkTextLabel";
            //
            // supportLinkCheck
            //
            this.supportLinkCheck.Checked = true;
            this.supportLinkCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.supportLinkCheck, "supportLinkCheck");
            this.supportLinkCheck.Name = "supportLinkCheck";
            this.supportLinkCheck.UseVisualStyleBackColor = true;
            this.supportLinkCheck.CheckedChanged += new System.EventHandler(this.SupportLinkCheckCheckedChanged);

            //
            // gap1Panel
            //
            resources.ApplyResources(this.gap1Panel, "gap1Panel");
            this.gap1Panel.Name = "gap1Panel";

            //
            // helpLinkGroupBox
            //
            this.helpLinkGroupBox.Controls.Add(this.applyToAllHelpLinkButton);
            this.helpLinkGroupBox.Controls.Add(this.helpLinkPanel);
            this.helpLinkGroupBox.Controls.Add(this.helpLinkCheck);
            resources.ApplyResources(this.helpLinkGroupBox, "helpLinkGroupBox");
            this.helpLinkGroupBox.Name = "helpLinkGroupBox";
            this.helpLinkGroupBox.TabStop = false;
            //
            // applyToAllHelpLinkButton
            //
            resources.ApplyResources(this.applyToAllHelpLinkButton, "applyToAllHelpLinkButton");
            this.applyToAllHelpLinkButton.Name = "applyToAllHelpLinkButton";
            this.applyToAllHelpLinkButton.UseVisualStyleBackColor = true;
            this.applyToAllHelpLinkButton.Click += new System.EventHandler(this.HelpLinkApplyToAllButtonClick);
            //
            // helpLinkPanel
            //
            this.helpLinkPanel.Controls.Add(this.helpLinkTargetBlankCheck);
            this.helpLinkPanel.Controls.Add(this.helpLinkAltTextBox);
            this.helpLinkPanel.Controls.Add(this.helpLinkAltLabel);
            this.helpLinkPanel.Controls.Add(this.helpLinkUrlTextBox);
            this.helpLinkPanel.Controls.Add(this.helpLinkUrlLabel);
            this.helpLinkPanel.Controls.Add(this.helpLinkTextTextBox);
            this.helpLinkPanel.Controls.Add(this.helpLinkText);
            resources.ApplyResources(this.helpLinkPanel, "helpLinkPanel");
            this.helpLinkPanel.Name = "helpLinkPanel";
            //
            // helpLinkTargetBlankCheck
            //
            resources.ApplyResources(this.helpLinkTargetBlankCheck, "helpLinkTargetBlankCheck");
            this.helpLinkTargetBlankCheck.Name = "helpLinkTargetBlankCheck";
            this.helpLinkTargetBlankCheck.UseVisualStyleBackColor = true;
            //
            // helpLinkAltTextBox
            //
            resources.ApplyResources(this.helpLinkAltTextBox, "helpLinkAltTextBox");
            this.helpLinkAltTextBox.Name = "helpLinkAltTextBox";
            //
            // helpLinkAltLabel
            //
            resources.ApplyResources(this.helpLinkAltLabel, "helpLinkAltLabel");
            this.helpLinkAltLabel.Name = "helpLinkAltLabel";
            //
            // helpLinkUrlTextBox
            //
            resources.ApplyResources(this.helpLinkUrlTextBox, "helpLinkUrlTextBox");
            this.helpLinkUrlTextBox.Name = "helpLinkUrlTextBox";
            //
            // helpLinkUrlLabel
            //
            resources.ApplyResources(this.helpLinkUrlLabel, "helpLinkUrlLabel");
            this.helpLinkUrlLabel.Name = "helpLinkUrlLabel";
            //
            // helpLinkTextTextBox
            //
            resources.ApplyResources(this.helpLinkTextTextBox, "helpLinkTextTextBox");
            this.helpLinkTextTextBox.Name = "helpLinkTextTextBox";
            //
            // helpLinkText
            //
            resources.ApplyResources(this.helpLinkText, "helpLinkText");
            this.helpLinkText.Name = "helpLinkText";
            //
            // helpLinkCheck
            //
            this.helpLinkCheck.Checked = true;
            this.helpLinkCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.helpLinkCheck, "helpLinkCheck");
            this.helpLinkCheck.Name = "helpLinkCheck";
            this.helpLinkCheck.UseVisualStyleBackColor = true;
            this.helpLinkCheck.CheckedChanged += new System.EventHandler(this.HelpLinkCheckCheckedChanged);

            //
            // buttonsOkCancelApplyControl1
            //
            resources.ApplyResources(this.buttonsOkCancelApplyControl1, "buttonsOkCancelApplyControl1");
            this.buttonsOkCancelApplyControl1.Name = "buttonsOkCancelApplyControl1";
            //
            // CustomizeHelpAndSupportLinksDialog
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.resetToDefaultsButton);
            this.Controls.Add(this.buttonsOkCancelApplyControl1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomizeHelpAndSupportLinksDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DescriptionPicture)).EndInit();
            this.panel2.ResumeLayout(false);
            this.supportLinkGroupBox.ResumeLayout(false);
            this.supportLinkPanel.ResumeLayout(false);
            this.supportLinkPanel.PerformLayout();
            this.helpLinkGroupBox.ResumeLayout(false);
            this.helpLinkPanel.ResumeLayout(false);
            this.helpLinkPanel.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Panel panel1;
        private Label line;
        private Label descriptionLabel;
        private PictureBox DescriptionPicture;
        private Controls.ButtonsOkCancelApplyControl buttonsOkCancelApplyControl1;
        private System.Windows.Forms.Button resetToDefaultsButton;

        private Panel panel2;
        private GroupBox helpLinkGroupBox;
        private CheckBox helpLinkCheck;
        private Panel gap1Panel;
        private Panel helpLinkPanel;
        private Label helpLinkText;
        private TextBox helpLinkTextTextBox;
        private TextBox helpLinkAltTextBox;
        private Label helpLinkAltLabel;
        private TextBox helpLinkUrlTextBox;
        private Label helpLinkUrlLabel;
        private CheckBox helpLinkTargetBlankCheck;
        private GroupBox supportLinkGroupBox;
        private System.Windows.Forms.Panel supportLinkPanel;
        private CheckBox supportLinkTargetBlankCheck;
        private TextBox supportLinkAltTextBox;
        private Label supportLinkAltLabel;
        private TextBox supportLinkUrlTextBox;
        private Label supportLinkUrlLabel;
        private TextBox supportLinkTextTextBox;
        private Label supportLinkTextLabel;
        private CheckBox supportLinkCheck;
        private Button applyToAllSupportLinkButton;
        private Button applyToAllHelpLinkButton;
    }
}
